using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ElementosTreeGridLN
    {
        private static ElementosTreeGridLN objElementos;

        private ElementosTreeGridLN() { }
        public static ElementosTreeGridLN getInstance()
        {
            if (objElementos == null)
            {
                objElementos = new ElementosTreeGridLN();
            }
            return objElementos;
        }

        // A partner's network in a points period: the partner and everyone below it through the commission factor
        // (PeriodoCliente.factorComision), with their points and rank of the period.
        public List<ElementosTreeGrid> ListaTreeGridByPeriodo(string documento, int idPeriodo)
        {
            return Arbol(documento, idPeriodo, null);
        }
    }
}
