/*
 * Work-roster grid with one row per shift and one column per day between the two filter dates.
 * Page_Load runs on every request: it parses the dates, builds a select with one subquery column
 * per day, and records which column indexes fall on Sundays or holidays. RowDataBound then colours
 * those cells. The column lists are rebuilt each time, so they always match the columns of the
 * last bind.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Globalization;

namespace Gestor.User_Controls
{
    public partial class Escala : System.Web.UI.UserControl
    {
        /// <summary>
        /// Read when the control is created, so a missing BDGESTOR connection string fails before
        /// any handler runs.
        /// </summary>
        String connectionString = System.Configuration.ConfigurationManager
                                  .ConnectionStrings["BDGESTOR"].ToString();

        /// <summary>
        /// Column indexes, not day numbers: index 1 is the first day because column 0 holds the
        /// shift name.
        /// </summary>
        private List<int> domingos;
        private List<int> feriados;
              
        protected void Page_Load(object sender, EventArgs e)
        {
            DateTimeFormatInfo cultura = new CultureInfo("pt-BR").DateTimeFormat;

            // A date that does not parse draws no roster, as an end before the start does.
            DateTime dt_ini, dt_fim;
            if (!DateTime.TryParse(txt_data_ini.Text, cultura, DateTimeStyles.None, out dt_ini)) dt_ini = (txt_data_ini.Text == "") ? DateTime.Now : DateTime.MaxValue;
            // With both boxes empty, the range runs from now to thirty days ahead, so the loop
            // below draws 31 day columns.
            if (!DateTime.TryParse(txt_data_fim.Text, cultura, DateTimeStyles.None, out dt_fim)) dt_fim = (txt_data_fim.Text == "") ? DateTime.Now.AddDays(30) : DateTime.MinValue;

            List<Classes.Feriados> lstFeriados;
            string case_SQL = "";
            int i = 1;

            domingos = new List<int>();
            feriados = new List<int>();

            if (dt_fim >= dt_ini)
            {
                // Writing the dates back as dd/MM/yyyy shows the user the range actually used,
                // including the defaults.
                txt_data_ini.Text = dt_ini.ToString("dd/MM/yyyy");
                txt_data_fim.Text = dt_fim.ToString("dd/MM/yyyy");

                lstFeriados = new Classes.Feriados(0, 0, "", "").Get_allFeriados(connectionString, "");
                while (dt_ini <= dt_fim)
                {
                    string dataName = dt_ini.ToString("dd/MM/yy");
                    
                    // Sundays are found by the pt-BR day name, which uppercases to DOMINGO.
                    if (cultura.GetDayName(dt_ini.DayOfWeek).ToUpper().Equals("DOMINGO"))
                    {
                        domingos.Add(i);
                    }
                    // Holidays match on day and month only, so each one recurs in every year of
                    // the range.
                    if (lstFeriados.Exists(f => f.DIA == dt_ini.Day && f.MES == dt_ini.Month))
                    {
                        feriados.Add(i);
                    }
                    // Each day adds a subquery aliased by its dd/MM/yy text and compared with
                    // TA.DATA as that same text. As a scalar subquery, it must return at most one
                    // booking per shift and day.
                    case_SQL += String.Format(",(SELECT F{0}.APELIDO+'('+S.DESCRICAO+')' FROM TB_AGENDAMENTOS TA{0} " +
                                                                        "JOIN TB_FUNCIONARIOS AS F{0} ON F{0}.COD=TA{0}.FUNCIONARIO " +
                                                                        "JOIN TB_SETORES S ON TA{0}.SETOR = S.COD" +
                                                                        " WHERE TA{0}.DATA='{1}' AND TA{0}.TURNO=TUR.COD ) AS '{1}'",i.ToString(), dataName);                    
                    dt_ini = dt_ini.AddDays(1);
                    i++;
                }
                string SQL = String.Format("SELECT TUR.DESCRICAO AS TURNO {0} " +
                                            "FROM TURNO_TRABALHO TUR " +                            
                                            "ORDER BY TUR.DESCRICAO", case_SQL);
                this.dsResultadoEscala.ConnectionString = connectionString;
                this.dsResultadoEscala.SelectCommand = SQL;
                gvDadosEscala.DataBind();
            }
            else
            {
                this.dsResultadoEscala.ConnectionString = connectionString;
                this.dsResultadoEscala.SelectCommand = "";
                // Mono runs an empty SelectCommand (.NET selects nothing): the select is cancelled
                this.dsResultadoEscala.Selecting += (s, a) => a.Cancel = true;
                gvDadosEscala.DataBind();
            }
        }

        protected void gvDadosEscala_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

                e.Row.Attributes.Add("onMouseOver", "this.style.backgroundColor='rgb(196,196,196)'; this.style.cursor='hand';");
                e.Row.Attributes.Add("onMouseOut", "this.style.backgroundColor='#ffffff'");

                foreach (int vl in domingos)
                {
                    // Holiday colouring runs after Sunday colouring, so a Sunday holiday ends up
                    // in the holiday colour.
                    e.Row.Cells[vl].BackColor = System.Drawing.Color.FromArgb(79, 185, 255);
                }
                foreach (int vl in feriados)
                {
                    e.Row.Cells[vl].BackColor = System.Drawing.Color.FromArgb(245, 228, 130);
                }
            }
        }

        protected void gvDadosEscala_DataBound(object sender, EventArgs e)
        {
        }
    }
}
