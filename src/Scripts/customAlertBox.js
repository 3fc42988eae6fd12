// Wait overlay of the masters: the panel pnlLoading is shown while a request runs.
function avisoPainel() {
    return document.querySelector('[id$="pnlLoading"]');
}
function ShowAviso() {
    var p = avisoPainel();
    if (p) { p.style.display = 'block'; }
}
function HideAviso() {
    var p = avisoPainel();
    if (p) { p.style.display = 'none'; }
}
