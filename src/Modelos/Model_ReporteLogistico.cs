using System.Collections.Generic;

namespace Modelos
{
    /// <summary>The logistics API's answer (LDespachos: despachos; LConsultaOp: Pedido) and the rows the site keeps of it.</summary>
    public class Model_ReporteLogistico
    {
        public List<Estructura> despachos { get; set; }
        public List<Estructura> Pedido { get; set; }

        public class Idop
        {
            public Idop(string idop)
            {
                this.idop = idop;
            }

            public string idop { get; set; }
        }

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
