using System;
using System.IO;
using System.Web.Hosting;

namespace Gestor.Classes
{
    /// <summary>The stored files of photo fields: ~/Arquivos/{name}, the name being what the record's column holds.</summary>
    public class Arquivo
    {
        /// <summary>Deletes the stored files named in nomesArquivos (comma-separated); names only, no paths.</summary>
        public void ApagaArquivos(string nomesArquivos, string connectionString)
        {
            string pasta = HostingEnvironment.IsHosted ? HostingEnvironment.MapPath("~/Arquivos") : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Arquivos");
            foreach (string nome in (nomesArquivos ?? "").Split(','))
            {
                string arquivo = Path.GetFileName(nome.Trim());
                if (arquivo.Length > 0 && File.Exists(Path.Combine(pasta, arquivo)))
                    File.Delete(Path.Combine(pasta, arquivo));
            }
        }
    }
}
