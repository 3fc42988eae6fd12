namespace Gestor.Classes
{
    /// <summary>
    /// Tipo de dado de um parâmetro de relatório HTML (coluna TIPOEB de ZVISAO_PARAMETRO).
    /// </summary>
    public enum ebTipoDado
    {
        TIPO_CADEIADEDUAS = 1,
        TIPO_TEXTO = 2,
        TIPO_TEXTO_MAI = 3,
        TIPO_LOOKUP = 4,
        TIPO_CHECKLIST = 5,
        TIPO_BOOLEANO = 6,
        TIPO_DATETIME = 7,
        TIPO_DATETIME_SD = 8,
        TIPO_NUMERICO = 9,
        TIPO_NUMERICO_DEC = 10,
        TIPO_OCULTO = 11,
        TIPO_AUTOINCREMENTAL = 12
    }
}
