namespace Modelos
{
    public partial class Compra
    {
        /// <summary>The RUC look-up's request: the RUC and whether the full record is wanted.</summary>
        public class ConsultarRuc
        {
            public ConsultarRuc(string document, bool full)
            {
                this.document = document;
                this.full = full;
            }

            public string document { get; set; }
            public bool full { get; set; }
        }

        /// <summary>The RUC look-up's answer: its status and the company found (null when none).</summary>
        public class ResponseRUC
        {
            public string status { get; set; }
            public string message { get; set; }
            public DatosRUC data { get; set; }
        }

        public class DatosRUC
        {
            public string ruc { get; set; }
            public string name { get; set; }
            public string address { get; set; }
            public string region { get; set; }
            public string province { get; set; }
            public string district { get; set; }
        }
    }
}
