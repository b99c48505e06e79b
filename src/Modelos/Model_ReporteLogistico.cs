/*
 * Shapes for the logistics answers. despachos holds dispatch rows, each with a local, customer and
 * document type, and Pedido holds order lines that move between an origin and a destination local.
 * Every cantidad arrives here as a string, while Model_ReporteLogistico.Estructura keeps cantidad
 * as a double, so moving a row into Estructura means parsing it. Idop wraps a single operation id,
 * which its constructor sets.
 */
using System.Collections.Generic;

namespace Modelos
{
    /// <summary>The logistics API's answers: the dispatches (LDespachos) and an operation's order lines (LConsultaOp).</summary>
    public partial class Model_ReporteLogistico
    {
        public List<Despacho> despachos { get; set; }
        public List<LineaPedido> Pedido { get; set; }

        public class Despacho
        {
            public string idop { get; set; }
            public string local { get; set; }
            public string idcliente { get; set; }
            public string hora { get; set; }
            public string tipodoc { get; set; }
            public string idprod { get; set; }
            public string nombre { get; set; }
            /// <summary>
            /// This is text, not a number, so it has to be parsed before it can be summed or
            /// compared.
            /// </summary>
            public string cantidad { get; set; }
        }

        public class LineaPedido
        {
            public string idop { get; set; }
            public string localorg { get; set; }
            public string localdst { get; set; }
            public string hora { get; set; }
            public string idprod { get; set; }
            public string nombre { get; set; }
            public string cantidad { get; set; }
        }

        public class Idop
        {
            public Idop(string idop)
            {
                this.idop = idop;
            }

            public string idop { get; set; }
        }
    }
}
