namespace Modelos
{
    public partial class Model_ReporteLogistico
    {
        /// <summary>A row of a logistics report as the site keeps it: a dispatch (LDespachos, Tipo "RG") or an order line
        /// (LConsultaOp, Tipo "PD"), with the user who downloaded it.</summary>
        public class Estructura
        {
            public int ID { get; set; }
            public string Tipo { get; set; }
            public string idop { get; set; }
            public string local { get; set; }
            public string localorg { get; set; }
            public string localdst { get; set; }
            public string idcliente { get; set; }
            public string hora { get; set; }
            public string tipodoc { get; set; }
            public string idprod { get; set; }
            public string nombre { get; set; }
            public double cantidad { get; set; }
            public string Usuario { get; set; }
        }
    }
}
