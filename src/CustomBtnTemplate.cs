/*
 * Supplies small ITemplate classes that each add one new control with a fixed ID to the container
 * they are given: image buttons that raise the Select and Delete commands, a checkbox named
 * chkExcluir, and a label with a fixed no-results text. None of them keeps state, so one instance
 * can fill any number of cells.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Gestor
{
    /// <summary>
    /// lado editar do dataGrid
    /// </summary>
    public class CustomBtnEditTemplate : ITemplate
    {
        public void InstantiateIn(Control container)
        {
            ImageButton btn = new ImageButton();
            btn.ID = "imbSelect";
            btn.ImageUrl = "~/imagens/botao_editar.gif";
            btn.CssClass = "selectButton";
            btn.CommandName = "Select";
            // Validation is off, so selecting a row is not blocked by validators failing elsewhere
            // on the page.
            btn.CausesValidation = false;
            container.Controls.Add(btn);
        }
    }
    public class CustomBtnDelTemplate : ITemplate
    {        
        public void InstantiateIn(Control container)
        {
            ImageButton btnDel = new ImageButton();
            btnDel.ID = "imbDelete";
            btnDel.ImageUrl = "~/imagens/botao_excluir.gif";
            btnDel.CssClass = "deleteButton";
            btnDel.CommandName = "Delete";
            // The client handler returns false, so a click does not post back by itself;
            // showConfirm, from page script, receives the button element.
            btnDel.OnClientClick = "showConfirm(this); return false;";
            btnDel.ToolTip = "Excluir";
            btnDel.CausesValidation = false;
            btnDel.Click += new ImageClickEventHandler(imbDelete_Click);
            container.Controls.Add(btnDel);
        }
        public virtual void imbDelete_Click(Object sender, ImageClickEventArgs e)
        { 
        }
    }
    public class CustomChkDelTemplate : ITemplate
    {
        public void InstantiateIn(Control container)
        {
            CheckBox chkDel = new CheckBox();
            chkDel.ID = "chkExcluir";
            container.Controls.Add(chkDel);
        }
    }
    public class CustomLblTemplate : ITemplate
    {
        public void InstantiateIn(Control container)
        {
            Label lbl = new Label();
            lbl.ID = "lblNoResultsDetalhe";
            lbl.Text = "Nenhuma informação encontrada.";
            container.Controls.Add(lbl);
        }
    }
}
