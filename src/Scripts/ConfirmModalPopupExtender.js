// Confirmation of the grids' delete buttons: the postback of the button runs only once confirmed.
function showConfirm(btn) {
    if (confirm('Confirma a exclusão?')) {
        __doPostBack(btn.name, '');
    }
    return false;
}
