// Stands in for the AjaxControlToolkit: the client side every control here shares. One inline script
// (window.Act) is registered once per response, full or partial; each control then registers a
// startup line that wires its own elements. No script files are needed.
using System.Text;
using System.Web.UI;

namespace AjaxControlToolkit
{
    internal static class Act
    {
        const string Library = @"if(!window.Act){window.Act=(function(){
var A={c:{},m:{},o:{}},d=document;function $(i){return d.getElementById(i);}
A.on=function(i,f){if(i)A.c[i]=f;};
d.addEventListener('click',function(e){for(var n=e.target;n&&n!==d;n=n.parentNode){var f=n.id&&A.c[n.id];if(f){if(f(n)){e.preventDefault();e.stopPropagation();}return;}}},true);
A.reg=function(x,p,bg,sh){A.m[x]=[p,bg,sh];if(!A.h&&window.Sys&&Sys.WebForms){A.h=1;Sys.WebForms.PageRequestManager.getInstance().add_beginRequest(A.keep);}if(A.o[x])A.modal(x,1);};
A.keep=function(r,a){var u=a.get_postBackElement(),ids=r._updatePanelClientIDs,k,el;while(u&&u!==d&&ids.indexOf(u.id)<0)u=u.parentNode;
for(k in A.o){el=A.m[k]&&$(A.m[k][0]);if(!el||!u||u===d||u===el||!el.contains(u))A.o[k]=0;}};
A.modal=function(x,on){var m=A.m[x],el=m&&$(m[0]);A.o[x]=on;if(!el)return;var o=$(m[0]+'_actbg'),s=el.style;
if(on){if(!o){o=d.createElement('div');o.id=m[0]+'_actbg';o.className=m[1];o.style.cssText='position:fixed;left:0;top:0;width:100%;height:100%;z-index:10000'+(m[1]?'':';background:rgba(0,0,0,.5)');el.parentNode.insertBefore(o,el);}
s.display='block';s.position='fixed';s.inset='0';s.margin='auto';s.width=s.width||'fit-content';s.height=s.height||'fit-content';s.zIndex=10001;s.maxHeight='95vh';s.overflow='auto';if(m[2])s.boxShadow='5px 5px 10px #555';}
else{s.display='none';if(o)o.parentNode.removeChild(o);}};
A.show=function(x){A.modal(x,1);};A.hide=function(x){A.modal(x,0);};
A.tab=function(c,i){var h=$(c+'_ClientState'),k,l;if(!h||h.value==i)return false;h.value=i;
l=$(c+'_header').children;for(k=0;k<l.length;k++)l[k].className=l[k].getAttribute('data-i')==i?'ajax__tab_active':'ajax__tab';
l=$(c+'_body').children;for(k=0;k<l.length;k++)l[k].style.display=l[k].getAttribute('data-i')==i?'':'none';return true;};
A.acc=function(c,i){var h=$(c+'_ClientState'),l=$(c).children,k,j;h.value=i;
for(k=0;k<l.length;k++){j=l[k].getAttribute('data-i');if(j===null)continue;l[k].children[1].style.display=j==i?'':'none';}};
A.col=function(h,t,v){var s=$(h),e=$(t);if(!s||!e)return;if(v===undefined)v=s.value!='true';s.value=v?'true':'false';e.style.display=v?'none':'';};
A.up=function(el,u){var f=el.form,n='act_upload_frame',fr=$(n),t,en;if(!f)return;
if(!fr){fr=d.createElement('iframe');fr.name=fr.id=n;fr.style.display='none';d.body.appendChild(fr);}
t=f.target;en=f.enctype;el.name=u;if(f.__EVENTTARGET){f.__EVENTTARGET.value='';f.__EVENTARGUMENT.value='';}
f.target=n;f.enctype=f.encoding='multipart/form-data';el.style.backgroundColor='#ffd';fr.onload=function(){el.style.backgroundColor='#dfd';};
f.submit();f.target=t;f.enctype=f.encoding=en;el.removeAttribute('name');};
A.mask=function(i,m,p,flt){var t=$(i),sl=[],k,ch;if(!t||t._am)return;t._am=1;
for(k=0;k<m.length;k++){ch=m.charAt(k);if(ch=='\\')sl.push([0,m.charAt(++k)]);else sl.push(['9LCAN?$'.indexOf(ch)>=0?1:0,ch]);}
function lt(c){return c.toLowerCase()!=c.toUpperCase();}
function fits(y,c){var f=flt.indexOf(c)>=0,g=/\d/.test(c);return y=='9'?g:y=='L'?lt(c):y=='$'?lt(c)||c==' ':y=='C'?f:y=='A'?lt(c)||f:y=='N'?g||f:true;}
function fmt(v){var r=[],o='',n=0,e=0,s,q;for(k=0;k<v.length;k++)if(v.charAt(k)!==p)r.push(v.charAt(k));
for(s=0;s<sl.length;s++){q=sl[s];if(!q[0]){if(!r.length)break;o+=q[1];if(r[0]==q[1])r.shift();continue;}
while(r.length&&!fits(q[1],r[0]))r.shift();if(r.length){o+=r.shift();n++;e=o.length;}else break;}
t._n=n;return [o,e];}
t.addEventListener('input',function(){var f=fmt(t.value);t.value=f[0];try{t.setSelectionRange(f[1],f[1]);}catch(x){}});
t.addEventListener('blur',function(){fmt(t.value);if(!t._n)t.value='';});};
A.pwd=function(i,o){var t=$(i);if(!t||t._ap)return;t._ap=1;t.addEventListener('input',function(){var s=$(i+'_strength'),v=t.value,w=o.w,
g=(v.match(/\d/g)||[]).length,sc=w[0]*Math.min(v.length/o.len,1)+w[1]*Math.min(g/Math.max(o.num,1),1)+w[2]*(/[a-z]/.test(v)&&/[A-Z]/.test(v)?1:0)+w[3]*(/[^A-Za-z0-9]/.test(v)?1:0),
k=Math.min(o.d.length-1,Math.floor(sc*o.d.length/100));if(!s){s=d.createElement('div');s.id=i+'_strength';t.parentNode.insertBefore(s,t.nextSibling);}
s.className=o.css+' '+(o.st[k]||'');s.textContent=v?o.pre+o.d[k]:'';});};
return A;})();}";

        /// <summary>Registers the shared library (once) and then <paramref name="js"/> as a startup
        /// script, on full and partial postbacks alike (the Page overload is always sent).</summary>
        internal static void Startup(Control c, string key, string js)
        {
            Page page = c.Page;
            if (page == null) return;
            // With no ScriptManager on the page this stub falls back to Page.ClientScript, whereas
            // the toolkit's script controls throw, since they require a ScriptManager.
            if (ScriptManager.GetCurrent(page) != null)
            {
                ScriptManager.RegisterClientScriptBlock(page, typeof(Act), "Act", Library, true);
                if (js.Length > 0) ScriptManager.RegisterStartupScript(page, typeof(Act), key, js, true);
            }
            else
            {
                page.ClientScript.RegisterClientScriptBlock(typeof(Act), "Act", Library, true);
                if (js.Length > 0) page.ClientScript.RegisterStartupScript(typeof(Act), key, js, true);
            }
        }

        /// <summary>The control named <paramref name="id"/>, looked up the toolkit's way: in the naming
        /// container of <paramref name="from"/>, then in the page.</summary>
        internal static Control Find(Control from, string id)
        {
            if (string.IsNullOrEmpty(id) || from == null) return null;
            Control found = from.NamingContainer != null ? from.NamingContainer.FindControl(id) : null;
            if (found == null && from.Page != null) found = from.Page.FindControl(id);
            return found;
        }

        /// <summary>Client id of the control named <paramref name="id"/>, or the id itself when it names
        /// no server control (a plain HTML element).</summary>
        internal static string ClientIdOf(Control from, string id)
        {
            Control c = Find(from, id);
            return c != null ? c.ClientID : id;
        }

        /// <summary>A single-quoted JavaScript string literal, safe inside a script block.</summary>
        internal static string Str(string s)
        {
            var b = new StringBuilder("'");
            foreach (char ch in s ?? "")
            {
                if (ch == '\'' || ch == '\\') b.Append('\\').Append(ch);
                else if (ch < ' ' || ch == '<' || ch == '>' || ch == '&') b.Append("\\u").Append(((int)ch).ToString("x4"));
                else b.Append(ch);
            }
            return b.Append('\'').ToString();
        }

        internal static int ParseInt(string s, int fallback)
        {
            int v;
            return int.TryParse(s, out v) ? v : fallback;
        }
    }
}
