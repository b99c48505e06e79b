/*
 * Turns a cart into an order request and returns the endpoint's reply. Each cart line is matched
 * by its product code and becomes one or two rows of seven strings: product id, quantity,
 * two-decimal price, a line label, "0", product id again and a unit flag. Pack codes become
 * per-piece quantities, and bundle codes add a second row priced at 0.05. The rows are serialized
 * to a JSON array of arrays, and the buyer identifier is resolved through ObtenerIdRUC and
 * ObtenerIdPuntoVenta. When that gives an id, everything is POSTed as a form to the "UrlPedidos"
 * URL and the trimmed response text is returned.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using Negocios;
using System.Net;
using Newtonsoft.Json;
using Modelos;
using static MelroNia.MetodosComunes;

namespace MelroNia
{
    public partial class Autocompletado : System.Web.Services.WebService
    {
        /// <summary>
        /// Parameters not, dir, ubi and refe go unchanged into the form fields "not", "dir", "ubi"
        /// and "ref". CIP goes into "fpagodet" and also into the error log text. DireccionRUC is
        /// used only by ObtenerIdRUC. idMove and VD only matter by being empty or not: they pick
        /// the sales mode, the channel and the comprobante code further down.
        /// </summary>
        private string ObtenerIdopCompra(string dniComprador, string local, string nombreEnvia, string direccionComprador, string not, string dir, string ubi, string refe, List<DetalleCompra> listaDetalleCompra, string rucS, string comprobanteS, string CIP, string DireccionRUC, string idMove, string VD)
        {
            // Rows collected in cart order. A single cart line can append two rows, so the row
            // count can be larger than the cart line count.
            List<List<String>> listaProductosPS = new List<List<string>>();
            // Runs before the try block. A DNI shorter than eight characters, or a null one,
            // throws out of this method instead of being logged. Longer values are cut to their
            // first eight characters, e.g. "123456789" becomes "12345678".
            dniComprador = dniComprador.Substring(0, 8);
            // Apostrophes are removed before the address reaches both ObtenerIdRUC and the
            // "dir_ruc" form field. This also runs outside the try, so a null address throws to
            // the caller.
            direccionComprador = direccionComprador.Replace("'", "");
            // Returned unchanged when the identifier lookup gives an empty id, or when anything
            // inside the try throws before the response is assigned.
            string comprobante = "8989898";
            // Filled after the loop: the DNI for a "Boleta", otherwise the RUC that was passed in.
            string rucDestino = "";
            // Declared outside the loop, so the counter keeps growing across cart lines. Only
            // fallback lines whose LineaSend is "05", "02" or "01" advance it, and the first such
            // line gets label "101", the next "102".
            int lineaMix = 100;



            // Covers the row building, the serialization, the lookups and the HTTP call. Any
            // exception from them is logged below, and the method still returns normally.
            try
            {
                // Lines are processed in list order. A null list throws on Count here, which the
                // catch logs.
                for (int i = 0; i < listaDetalleCompra.Count; i++)
                {
                    int unidades = 0;
                    string unidadMedida = "0";
                    double precioUnitario = 0;
                    // unidades, unidadMedida, precioUnitario and precioPorPieza are declared inside the
                    // loop. A unit flag of "1" set for one cart line therefore never carries over
                    // to the next.
                    double precioPorPieza = 0;

                    // Every branch tests the product code with ordinal string equality. A code
                    // with extra spaces, different padding or other letter case matches none of
                    // the branches and drops to the generic else branch.
                    if (listaDetalleCompra[i].IdProductoPeruShop == "110038")
                    {
                        //pack dos lacunarey y figolu
                        precioPorPieza = 6;
                        // The first pack row takes the cart quantity as is, at a fixed price of
                        // 6.00 per unit. The cart line's own price is not used anywhere in this
                        // branch.
                        List<string> txsdC = new List<string>();
                        txsdC.Add("2069");
                        txsdC.Add(Convert.ToString(listaDetalleCompra[i].CantiPS));
                        // With F2 the price is always written with two decimals and no group
                        // separator. Where the current culture uses a comma as the decimal mark,
                        // Replace turns "6,00" into "6.00", so the text always carries a dot.
                        txsdC.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        // The fourth element is a fixed label chosen per branch. Only the generic
                        // else branch computes it at run time.
                        txsdC.Add("1");
                        txsdC.Add("0");
                        txsdC.Add("2069");
                        // unidadMedida is still "0" here because this branch never changes it.
                        txsdC.Add(unidadMedida);
                        listaProductosPS.Add(txsdC);

                        // The second pack row counts two pieces per pack at a fixed 7.00. For a
                        // quantity of 3, the rows are ("2069", "3", "6.00", …) and ("108683", "6",
                        // "7.00", …).
                        unidades = listaDetalleCompra[i].CantiPS * 2;
                        double precioS = 7;
                        List<string> figoluC = new List<string>();
                        figoluC.Add("108683");
                        figoluC.Add(Convert.ToString(unidades));
                        figoluC.Add(precioS.ToString("F2").Replace(",", "."));
                        figoluC.Add("2");
                        figoluC.Add("0");
                        figoluC.Add("108683");
                        figoluC.Add(unidadMedida);
                        listaProductosPS.Add(figoluC);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0001") //caja de 12 unidades
                    {
                        // Converts boxes into pieces. For 3 boxes at a price of 24 each: 36
                        // pieces, 72 in total, 2.00 per piece.
                        unidades = listaDetalleCompra[i].CantiPS * 12;
                        // Multiplying by the quantity and then dividing by quantity × 12 cancels
                        // out, so the piece price is always the line price divided by 12. A
                        // quantity of 0 gives 0/0, which is NaN for doubles, and the price string
                        // becomes the culture's NaN symbol.
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> txsdC = new List<string>();
                        txsdC.Add("110107");
                        txsdC.Add(Convert.ToString(unidades));
                        // Rounding to two decimals means pieces × price may not give back the
                        // total. A box price of 10 gives 0.8333 per piece, written "0.83", and 12
                        // × 0.83 = 9.96.
                        txsdC.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        txsdC.Add("3");
                        txsdC.Add("0");
                        txsdC.Add("110107");
                        txsdC.Add(unidadMedida);
                        listaProductosPS.Add(txsdC);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0002") //caja de 50 unidades
                    {
                        // Same conversion with 50 pieces per box. 2 boxes at 25 give 100 pieces
                        // and 50 in total, so 0.50 per piece.
                        unidades = listaDetalleCompra[i].CantiPS * 50;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> truD = new List<string>();
                        truD.Add("109949");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("4");
                        truD.Add("0");
                        truD.Add("109949");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0003") //caja de 50 unidades
                    {
                        // Same 50-piece conversion as the previous branch, but with a different
                        // item id and line label "5".
                        unidades = listaDetalleCompra[i].CantiPS * 50;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> truD = new List<string>();
                        truD.Add("109948");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("5");
                        truD.Add("0");
                        truD.Add("109948");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0004") //POLO
                    {
                        // The piece count is fixed at 2 whatever the cart quantity is, so ordering
                        // two of this code still sends 2 pieces. The line price is split evenly
                        // across those pieces.
                        unidades = 2;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        // A piece price at or under 0.05 raises the unit flag to "1". A line price
                        // of 0.10 gives 0.05 and sets the flag, while 0.12 gives 0.06 and leaves
                        // it at "0".
                        if (precioPorPieza <= 0.05)
                        {
                            unidadMedida = "1";
                        }
                        List<string> truD = new List<string>();
                        truD.Add("94");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("6");
                        truD.Add("0");
                        truD.Add("94");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0005") //CAMISETA PUMAS
                    {
                        // Three fixed pieces. A line price of 9 gives 3.00 each, and the flag
                        // stays "0".
                        unidades = 3;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.05)
                        {
                            unidadMedida = "1";
                        }
                        List<string> truD = new List<string>();
                        truD.Add("94");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("7");
                        truD.Add("0");
                        truD.Add("94");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0006") //CAMISETA ANDING
                    {
                        // Five fixed pieces. A line price of 0.25 gives 0.05 each, which sets the
                        // unit flag.
                        unidades = 5;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.05)
                        {
                            unidadMedida = "1";
                        }
                        List<string> truD = new List<string>();
                        truD.Add("94");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("8");
                        truD.Add("0");
                        truD.Add("94");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0007") //CAP CAMIONERO
                    {
                        // Also five fixed pieces, under another item id and label "9". The cart
                        // quantity is ignored.
                        unidades = 5;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.05)
                        {
                            unidadMedida = "1";
                        }
                        List<string> truD = new List<string>();
                        truD.Add("8606");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("9");
                        truD.Add("0");
                        truD.Add("8606");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0008") //DERBY 
                    {
                        // Ten fixed pieces. A line price of 0.50 gives exactly 0.05 per piece and
                        // the flag "1", and 1.00 gives 0.10 with the flag left at "0".
                        unidades = 10;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.05)
                        {
                            unidadMedida = "1";
                        }
                        List<string> truD = new List<string>();
                        truD.Add("8606");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("10");
                        truD.Add("0");
                        truD.Add("8606");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0009") //AGUJAS
                    {
                        // Twenty pieces per ordered pack. The per-piece price is again the line
                        // price divided by 20, whatever the quantity.
                        unidades = listaDetalleCompra[i].CantiPS * 20;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> truD = new List<string>();
                        truD.Add("109645");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("11");
                        truD.Add("0");
                        truD.Add("109645");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0010") //agujas 2
                    {
                        // Ten pieces per pack. It shares its item id with the twenty-piece branch
                        // above and differs only in multiplier and label.
                        unidades = listaDetalleCompra[i].CantiPS * 10;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> truD = new List<string>();
                        truD.Add("109645");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("12");
                        truD.Add("0");
                        truD.Add("109645");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0011") //BANDANA OSCURA
                    {
                        // A single fixed piece, so the price passes through undivided. The flag is
                        // set only when that price itself is 0.05 or less.
                        unidades = 1;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.05)
                        {
                            unidadMedida = "1";
                        }

                        List<string> truD = new List<string>();
                        truD.Add("110208");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("13");
                        truD.Add("0");
                        truD.Add("110208");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0012") //BANDANA OSCURA
                    {
                        // Two fixed pieces on the same item id as the single-piece branch above. A
                        // line price of 0.10 ends up as 0.05 per piece with the flag set.
                        unidades = 2;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.05)
                        {
                            unidadMedida = "1";
                        }

                        List<string> truD = new List<string>();
                        truD.Add("110208");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("14");
                        truD.Add("0");
                        truD.Add("110208");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0013") //BANDANA CLARA
                    {
                        // The flag threshold here is 0.06 instead of 0.05. A line price of 0.12
                        // gives 0.06 per piece, which counts as low in this branch but would not
                        // in the earlier ones.
                        unidades = 2;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.06)
                        {
                            unidadMedida = "1";
                        }

                        List<string> truD = new List<string>();
                        truD.Add("110249");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("15");
                        truD.Add("0");
                        truD.Add("110249");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0014") //BANDANA CLARA
                    {
                        // One fixed piece with the 0.06 threshold. A line price of 0.06 is sent as
                        // "0.06" and flagged, because only the fallback branch rewrites low prices
                        // to 0.05.
                        unidades = 1;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.06)
                        {
                            unidadMedida = "1";
                        }

                        List<string> truD = new List<string>();
                        truD.Add("110249");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("16");
                        truD.Add("0");
                        truD.Add("110249");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0015") //BANDANA LILA
                    {
                        // One fixed piece under another item id, with the same 0.06 rule as the
                        // previous branch.
                        unidades = 1;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.06)
                        {
                            unidadMedida = "1";
                        }

                        List<string> truD = new List<string>();
                        truD.Add("109986");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("17");
                        truD.Add("0");
                        truD.Add("109986");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0016") //BANDANA LILA
                    {
                        // Two fixed pieces of that item id. A line price of 1.00 gives 0.50 each,
                        // and the flag stays "0".
                        unidades = 2;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.06)
                        {
                            unidadMedida = "1";
                        }

                        List<string> truD = new List<string>();
                        truD.Add("109986");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("18");
                        truD.Add("0");
                        truD.Add("109986");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0017")
                    {
                        //pack dos lacunarey y figolu
                        precioPorPieza = 0.05;
                        // Both rows of this bundle have fixed quantities (1 and 2), fixed prices
                        // of 0.05 and the flag "1". Neither the cart quantity nor the cart price
                        // changes what is sent.
                        List<string> txsdC = new List<string>();
                        txsdC.Add("110301");
                        txsdC.Add("1");
                        txsdC.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        txsdC.Add("19");
                        txsdC.Add("0");
                        txsdC.Add("110301");
                        txsdC.Add("1");
                        listaProductosPS.Add(txsdC);
                        // The companion row carries twice the first row's quantity, here 2.
                        double precioS = 0.05;
                        List<string> figoluC = new List<string>();
                        figoluC.Add("327");
                        figoluC.Add("2");
                        figoluC.Add(precioS.ToString("F2").Replace(",", "."));
                        figoluC.Add("20");
                        figoluC.Add("0");
                        figoluC.Add("327");
                        figoluC.Add("1");
                        listaProductosPS.Add(figoluC);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0018")
                    {
                        //pack dos lacunarey y figolu
                        precioPorPieza = 0.05;
                        List<string> txsdC = new List<string>();
                        // Same bundle shape with the quantities doubled to 2 and 4, and labels
                        // "21" and "22".
                        txsdC.Add("110301");
                        txsdC.Add("2");
                        txsdC.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        txsdC.Add("21");
                        txsdC.Add("0");
                        txsdC.Add("110301");
                        txsdC.Add("1");
                        listaProductosPS.Add(txsdC);
                        double precioS = 0.05;
                        List<string> figoluC = new List<string>();
                        figoluC.Add("327");
                        figoluC.Add("4");
                        figoluC.Add(precioS.ToString("F2").Replace(",", "."));
                        figoluC.Add("22");
                        figoluC.Add("0");
                        figoluC.Add("327");
                        figoluC.Add("1");
                        listaProductosPS.Add(figoluC);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0019")
                    {
                        //pack dos lacunarey y figolu
                        precioPorPieza = 0.05;
                        List<string> txsdC = new List<string>();
                        // Same bundle shape again with quantities 4 and 8. The fixed quantities
                        // grow by doubling from code 0017 to 0019.
                        txsdC.Add("110301");
                        txsdC.Add("4");
                        txsdC.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        txsdC.Add("23");
                        txsdC.Add("0");
                        txsdC.Add("110301");
                        txsdC.Add("1");
                        listaProductosPS.Add(txsdC);
                        double precioS = 0.05;
                        List<string> figoluC = new List<string>();
                        figoluC.Add("327");
                        figoluC.Add("8");
                        figoluC.Add(precioS.ToString("F2").Replace(",", "."));
                        figoluC.Add("24");
                        figoluC.Add("0");
                        figoluC.Add("327");
                        figoluC.Add("1");
                        listaProductosPS.Add(figoluC);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0020")
                    {
                        // Three pieces per pack. The last element is the literal "0", which equals
                        // unidadMedida here because this branch never raises the flag.
                        unidades = listaDetalleCompra[i].CantiPS * 3;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> truD = new List<string>();
                        truD.Add("47");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("25");
                        truD.Add("0");
                        truD.Add("47");
                        truD.Add("0");
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0021") //PACK DOS GALLETAS
                    {
                        // Converts packs to pieces only to get the price per piece. 3 packs at 10
                        // give 6 pieces, 30 in total and 5.00 each.
                        unidades = listaDetalleCompra[i].CantiPS * 2;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> truD = new List<string>();
                        truD.Add("255");
                        // The quantity sent is the pack count, not the piece count. With the
                        // example above, each of the two rows says "3" at "5.00".
                        truD.Add(Convert.ToString(listaDetalleCompra[i].CantiPS));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("26");
                        truD.Add("0");
                        truD.Add("255");
                        truD.Add(unidadMedida);
                        listaProductosPS.Add(truD);
                        // Repeats the same calculation for the second row, so both rows always
                        // carry the same quantity and price and differ only in item id and label.
                        unidades = listaDetalleCompra[i].CantiPS * 2;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        double precioSegundaFila = precioUnitario / unidades;

                        List<string> tru = new List<string>();
                        tru.Add("256");
                        tru.Add(Convert.ToString(listaDetalleCompra[i].CantiPS));
                        tru.Add(precioSegundaFila.ToString("F2").Replace(",", "."));
                        tru.Add("27");
                        tru.Add("0");
                        tru.Add("256");
                        tru.Add("0");
                        listaProductosPS.Add(tru);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0022")
                    {
                        unidades = listaDetalleCompra[i].CantiPS * 6;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> truD = new List<string>();
                        truD.Add("6295");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("28");
                        truD.Add("0");
                        truD.Add("6295");
                        truD.Add("0");
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0023")
                    {
                        //PACK DOS GALLETAS INTERIOR
                        List<string> elementoA = new List<string>();
                        // The main row sends the cart quantity and cart price unchanged, with the
                        // flag "0".
                        elementoA.Add("110242");
                        elementoA.Add(Convert.ToString(listaDetalleCompra[i].CantiPS));
                        elementoA.Add(listaDetalleCompra[i].PrecioPS.ToString("F2").Replace(",", "."));
                        elementoA.Add("29");
                        elementoA.Add("0");
                        elementoA.Add("110242");
                        elementoA.Add("0");
                        listaProductosPS.Add(elementoA);

                        // The companion row matches the cart quantity at a fixed 0.05 with the
                        // flag "1". Two ordered items therefore add two companion units.
                        double precioFiguloAdd1 = 0.05;
                        List<string> elementoB = new List<string>();
                        elementoB.Add("6063"); //ID DE FIUGLO
                        elementoB.Add(Convert.ToString(listaDetalleCompra[i].CantiPS)); //FIGULO CANTIDAD
                        elementoB.Add(precioFiguloAdd1.ToString("F2").Replace(",", "."));
                        elementoB.Add("30");
                        elementoB.Add("0");
                        elementoB.Add("6063");
                        elementoB.Add("1");
                        listaProductosPS.Add(elementoB);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0024")
                    {
                        // Same item id and six-piece conversion as code 0022, with label "31". 2
                        // packs at 12 give 12 pieces at 2.00.
                        unidades = listaDetalleCompra[i].CantiPS * 6;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> truD = new List<string>();
                        truD.Add("6295");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("31");
                        truD.Add("0");
                        truD.Add("6295");
                        truD.Add("0");
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0025") //DOS FIGOLCREMA/FIGOLCOBERTURA
                    {
                        // Two fixed pieces with the 0.06 threshold. A line price of 0.12 gives
                        // "0.06" per piece.
                        unidades = 2;
                        precioPorPieza = listaDetalleCompra[i].PrecioPS / unidades;
                        if (precioPorPieza <= 0.06)
                        {
                            unidadMedida = "1";
                        }

                        List<string> truD = new List<string>();
                        truD.Add("110324");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("32");
                        truD.Add("0");
                        truD.Add("110324");
                        truD.Add("1");
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0026") //ELPORVENIR FIGOLCREMA/FIGOLCOBERTURA
                    {
                        // Main row at cart quantity and price. The companion row below follows the
                        // same 0.05, flag "1" pattern under its own item id.
                        List<string> elementoA = new List<string>();
                        elementoA.Add("110245");
                        elementoA.Add(Convert.ToString(listaDetalleCompra[i].CantiPS));
                        elementoA.Add(listaDetalleCompra[i].PrecioPS.ToString("F2").Replace(",", "."));
                        elementoA.Add("33");
                        elementoA.Add("0");
                        elementoA.Add("110245");
                        elementoA.Add("0");
                        listaProductosPS.Add(elementoA);

                        double precioFiguloAdd1 = 0.05;
                        List<string> elementoB = new List<string>();
                        elementoB.Add("110342"); //ID DE FIUGLO
                        elementoB.Add(Convert.ToString(listaDetalleCompra[i].CantiPS)); //FIGULO CANTIDAD
                        elementoB.Add(precioFiguloAdd1.ToString("F2").Replace(",", "."));
                        elementoB.Add("34");
                        elementoB.Add("0");
                        elementoB.Add("110342");
                        elementoB.Add("1");
                        listaProductosPS.Add(elementoB);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0029")
                    {
                        // Two pieces per pack, with the price per piece being half the line price.
                        // A companion row follows.
                        unidades = listaDetalleCompra[i].CantiPS * 2;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> ts = new List<string>();
                        ts.Add("108954");
                        ts.Add(Convert.ToString(unidades));
                        ts.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        ts.Add("52");
                        ts.Add("0");
                        ts.Add("108954");
                        ts.Add("0");
                        listaProductosPS.Add(ts);
                        // The companion quantity follows the pack count, not the piece count. 3
                        // packs send 6 pieces in the main row and 3 units in the companion row.
                        double precioFiguloAdd1 = 0.05;
                        List<string> elementoB = new List<string>();
                        elementoB.Add("311"); //ID DE FIUGLO
                        elementoB.Add(Convert.ToString(listaDetalleCompra[i].CantiPS)); //FIGULO CANTIDAD
                        elementoB.Add(precioFiguloAdd1.ToString("F2").Replace(",", "."));
                        elementoB.Add("53");
                        elementoB.Add("0");
                        elementoB.Add("311");
                        elementoB.Add("1");
                        listaProductosPS.Add(elementoB);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0030") //SUBWAY 3PAQ
                    {
                        // Always three units at 0.05 with the flag "1". The cart quantity and
                        // price are ignored.
                        unidades = 3;
                        precioPorPieza = 0.05;

                        List<string> tru = new List<string>();
                        tru.Add("87");
                        tru.Add(Convert.ToString(unidades));
                        tru.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        tru.Add("53");
                        tru.Add("0");
                        tru.Add("87");
                        tru.Add("1");
                        listaProductosPS.Add(tru);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0031") //SUBWAY 5PAQ
                    {
                        // Same item as the previous branch, fixed at five units. Only the quantity
                        // and the label differ.
                        unidades = 5;
                        precioPorPieza = 0.05;

                        List<string> tru = new List<string>();
                        tru.Add("87");
                        tru.Add(Convert.ToString(unidades));
                        tru.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        tru.Add("54");
                        tru.Add("0");
                        tru.Add("87");
                        tru.Add("1");
                        listaProductosPS.Add(tru);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0032") //ZAPPING
                    {
                        // Main row at cart quantity and price, then a companion row of equal
                        // quantity at 0.05.
                        List<string> elementoA = new List<string>();
                        elementoA.Add("110239");
                        elementoA.Add(Convert.ToString(listaDetalleCompra[i].CantiPS));
                        elementoA.Add(listaDetalleCompra[i].PrecioPS.ToString("F2").Replace(",", "."));
                        elementoA.Add("55");
                        elementoA.Add("0");
                        elementoA.Add("110239");
                        elementoA.Add("0");
                        listaProductosPS.Add(elementoA);

                        double precioFiguloAdd1 = 0.05;
                        List<string> elementoB = new List<string>();
                        elementoB.Add("110395"); //ID DE FIUGLO
                        elementoB.Add(Convert.ToString(listaDetalleCompra[i].CantiPS)); //FIGULO CANTIDAD
                        elementoB.Add(precioFiguloAdd1.ToString("F2").Replace(",", "."));
                        elementoB.Add("56");
                        elementoB.Add("0");
                        elementoB.Add("110395");
                        elementoB.Add("1");
                        listaProductosPS.Add(elementoB);

                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0033") //2 lacunar de chocolate
                    {
                        // Fixed quantity 2 at 0.05 with the flag "1". The next two branches send 4
                        // and 6 of the same item id.
                        unidades = 2;
                        precioPorPieza = 0.05;

                        List<string> tru = new List<string>();
                        tru.Add("110393");
                        tru.Add(Convert.ToString(unidades));
                        tru.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        tru.Add("57");
                        tru.Add("0");
                        tru.Add("110393");
                        tru.Add("1");
                        listaProductosPS.Add(tru);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0034") //4 lacunar de chocolate
                    {
                        // Fixed quantity 4 of the same item at the same fixed price.
                        unidades = 4;
                        precioPorPieza = 0.05;

                        List<string> tru = new List<string>();
                        tru.Add("110393");
                        tru.Add(Convert.ToString(unidades));
                        tru.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        tru.Add("58");
                        tru.Add("0");
                        tru.Add("110393");
                        tru.Add("1");
                        listaProductosPS.Add(tru);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0035") //6 lacunar de chocolate
                    {
                        // Fixed quantity 6 of the same item at the same fixed price.
                        unidades = 6;
                        precioPorPieza = 0.05;

                        List<string> tru = new List<string>();
                        tru.Add("110393");
                        tru.Add(Convert.ToString(unidades));
                        tru.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        tru.Add("59");
                        tru.Add("0");
                        tru.Add("110393");
                        tru.Add("1");
                        listaProductosPS.Add(tru);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0036")
                    {
                        // Two pieces per pack. 5 packs at 8 give 10 pieces at 4.00, and the flag
                        // is fixed at "0".
                        unidades = listaDetalleCompra[i].CantiPS * 2;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> txD = new List<string>();
                        txD.Add("110243");
                        txD.Add(Convert.ToString(unidades));
                        txD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        txD.Add("60");
                        txD.Add("0");
                        txD.Add("110243");
                        txD.Add("0");
                        listaProductosPS.Add(txD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0037") //PACK REGALO 
                    {
                        // Same two-piece conversion under another item id, with no companion row.
                        unidades = listaDetalleCompra[i].CantiPS * 2;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> txD = new List<string>();
                        txD.Add("110100");
                        txD.Add(Convert.ToString(unidades));
                        txD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        txD.Add("61");
                        txD.Add("0");
                        txD.Add("110100");
                        txD.Add("0");
                        listaProductosPS.Add(txD);
                       
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0038") //GALLETA FORTALELA FORTACOCO
                    {
                        // Three pieces per pack. 4 packs at 9 give 12 pieces at 3.00.
                        unidades = listaDetalleCompra[i].CantiPS * 3;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> tu = new List<string>();
                        tu.Add("24");
                        tu.Add(Convert.ToString(unidades));
                        tu.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        tu.Add("62");
                        tu.Add("0");
                        tu.Add("24");
                        tu.Add("0");
                        listaProductosPS.Add(tu);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0039") //ELFORTALECIDO
                    {
                        // Main row at cart values plus a companion row at 0.05 with matching
                        // quantity.
                        List<string> elementoA = new List<string>();
                        elementoA.Add("110241");
                        elementoA.Add(Convert.ToString(listaDetalleCompra[i].CantiPS));
                        elementoA.Add(listaDetalleCompra[i].PrecioPS.ToString("F2").Replace(",", "."));
                        elementoA.Add("63");
                        elementoA.Add("0");
                        elementoA.Add("110241");
                        elementoA.Add("0");
                        listaProductosPS.Add(elementoA);

                        double precioFiguloAdd1 = 0.05;
                        List<string> elementoB = new List<string>();
                        elementoB.Add("110415"); //ID DE FIUGLO
                        elementoB.Add(Convert.ToString(listaDetalleCompra[i].CantiPS)); //FIGULO CANTIDAD
                        elementoB.Add(precioFiguloAdd1.ToString("F2").Replace(",", "."));
                        elementoB.Add("64");
                        elementoB.Add("0");
                        elementoB.Add("110415");
                        elementoB.Add("1");
                        listaProductosPS.Add(elementoB);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0040") //1 LACUNAR DE QUINUA
                    {
                        // Fixed single unit at 0.05 with the flag "1", whatever was ordered.
                        unidades = 1;
                        precioPorPieza = 0.05;

                        List<string> tru = new List<string>();
                        tru.Add("110397");
                        tru.Add(Convert.ToString(unidades));
                        tru.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        tru.Add("65");
                        tru.Add("0");
                        tru.Add("110397");
                        tru.Add("1");
                        listaProductosPS.Add(tru);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0041") //2 LACUNAR DE QUINUA
                    {
                        // Fixed two units of the same item at the same fixed price.
                        unidades = 2;
                        precioPorPieza = 0.05;

                        List<string> tru = new List<string>();
                        tru.Add("110397");
                        tru.Add(Convert.ToString(unidades));
                        tru.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        tru.Add("66");
                        tru.Add("0");
                        tru.Add("110397");
                        tru.Add("1");
                        listaProductosPS.Add(tru);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0042")
                    {
                        // Three pieces per pack under another item id. The per-piece price is the
                        // line price divided by 3.
                        unidades = listaDetalleCompra[i].CantiPS * 3;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> tu = new List<string>();
                        tu.Add("269");
                        tu.Add(Convert.ToString(unidades));
                        tu.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        tu.Add("67");
                        tu.Add("0");
                        tu.Add("269");
                        tu.Add("0");
                        listaProductosPS.Add(tu);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0043")
                    {
                        // The main row counts pieces (two per pack), while the companion row
                        // further down counts packs. 2 packs send 4 pieces and 2 companion units.
                        unidades = listaDetalleCompra[i].CantiPS * 2;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> truD = new List<string>();
                        truD.Add("110240"); //PELOTON CHOCOLIMON
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("68");
                        truD.Add("0");
                        truD.Add("110240");
                        truD.Add("0");
                        listaProductosPS.Add(truD);

                        double precioFiguloAdd1 = 0.05;
                        List<string> figoluC = new List<string>();
                        figoluC.Add("110191"); //ID DE FIUGLO
                        figoluC.Add(Convert.ToString(listaDetalleCompra[i].CantiPS)); //FIGULO CANTIDAD
                        figoluC.Add(precioFiguloAdd1.ToString("F2").Replace(",", "."));
                        figoluC.Add("69");
                        figoluC.Add("0");
                        figoluC.Add("110191");
                        figoluC.Add("1");
                        listaProductosPS.Add(figoluC);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0044")
                    {
                        // Fixed single unit of the item also used by the 0017–0019 bundles, at
                        // 0.05 with the flag "1".
                        unidades = 1;
                        precioPorPieza = 0.05;

                        List<string> truD = new List<string>();
                        truD.Add("110301");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("70");
                        truD.Add("0");
                        truD.Add("110301");
                        truD.Add("1");
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0045")
                    {
                        // Fixed two units of that item.
                        unidades = 2;
                        precioPorPieza = 0.05;

                        List<string> truD = new List<string>();
                        truD.Add("110301");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("71");
                        truD.Add("0");
                        truD.Add("110301");
                        truD.Add("1");
                        listaProductosPS.Add(truD);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0046")
                    {
                        // Fixed four units of that item.
                        unidades = 4;
                        precioPorPieza = 0.05;

                        List<string> valT = new List<string>();
                        valT.Add("110301");
                        valT.Add(Convert.ToString(unidades));
                        valT.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        valT.Add("72");
                        valT.Add("0");
                        valT.Add("110301");
                        valT.Add("1");
                        listaProductosPS.Add(valT);
                    }
                    else if (listaDetalleCompra[i].IdProductoPeruShop == "0047")
                    {
                        // Twenty pieces per pack on the same item id as codes 0009 and 0010, with
                        // the flag written as a literal "0".
                        unidades = listaDetalleCompra[i].CantiPS * 20;
                        precioUnitario = listaDetalleCompra[i].PrecioPS * listaDetalleCompra[i].CantiPS;
                        precioPorPieza = precioUnitario / unidades;

                        List<string> truD = new List<string>();
                        truD.Add("109645");
                        truD.Add(Convert.ToString(unidades));
                        truD.Add(precioPorPieza.ToString("F2").Replace(",", "."));
                        truD.Add("73");
                        truD.Add("0");
                        truD.Add("109645");
                        truD.Add("0");
                        listaProductosPS.Add(truD);
                    }

                    else
                    {
                        // Any code not matched above is sent as its own item id. The label stays
                        // empty unless the line category qualifies for the counter.
                        string lineaEfecti = "";
                        // Only these three LineaSend values advance the shared counter. A cart
                        // with lines in categories "01", "03" and "05" labels the first and third
                        // as "101" and "102", and gives the second an empty label.
                        if (listaDetalleCompra[i].LineaSend == "05" || listaDetalleCompra[i].LineaSend == "02" || listaDetalleCompra[i].LineaSend == "01")
                        {
                            lineaMix = lineaMix + 1;
                            lineaEfecti = Convert.ToString(lineaMix);
                        }
                        // Prices at or under 0.06 are replaced by 0.05 and flagged. A line at 0.06
                        // is sent as "0.05" with flag "1", and one at 12.5 is sent as "12.50" with
                        // flag "0".
                        if (listaDetalleCompra[i].PrecioPS <= 0.06)
                        {
                            unidadMedida = "1";
                            precioUnitario = 0.05;
                        }
                        else
                        {
                            precioUnitario = listaDetalleCompra[i].PrecioPS;
                        }
                        // The row keeps the standard seven-element order, with the cart quantity
                        // passed through unchanged.
                        List<string> produPS = new List<string>();
                        produPS.Add(listaDetalleCompra[i].IdProductoPeruShop);
                        produPS.Add(Convert.ToString(listaDetalleCompra[i].CantiPS));
                        produPS.Add(precioUnitario.ToString("F2").Replace(",", "."));
                        // An empty string here sends an empty label for lines outside the counted
                        // categories.
                        produPS.Add(lineaEfecti);
                        produPS.Add("0");
                        produPS.Add(listaDetalleCompra[i].IdProductoPeruShop);
                        produPS.Add(unidadMedida);
                        listaProductosPS.Add(produPS);
                    }

                }
                // Newtonsoft serializes the nested lists as a JSON array of string arrays, e.g.
                // [["2069","3","6.00","1","0","2069","0"]]. An empty cart gives "[]".
                string productosPS = JsonConvert.SerializeObject(listaProductosPS);

                // The comparison is exact and case-sensitive, so only "Boleta" selects the DNI.
                // Every other value, including "boleta", uses the RUC argument.
                if (comprobanteS == "Boleta")
                {
                    rucDestino = dniComprador;
                }
                else
                {
                    rucDestino = rucS;
                }

                // Only whether the returned id is empty is checked. An empty id skips the whole
                // request, and the method returns the initial placeholder.
                string idRUC = ObtenerIdRUC(rucDestino, comprobanteS, nombreEnvia, direccionComprador, DireccionRUC, "socio");

                // The point-of-sale id is looked up from the local and the comprobante type, and
                // it is sent as "idpuntov".
                string PV = ObtenerIdPuntoVenta(local, comprobanteS);
                // A null idMove is not equal to "", so it also selects "DEPOSITO_EX".
                string formaDeVenta = idMove == "" ? "ECOMERCIO" : "DEPOSITO_EX";
                // Any non-empty VD, and also null, selects direct sale. Only an exact empty string
                // keeps the "RED" channel.
                string canal = (VD != "") ? "VENTADIRECTA" : "RED";
                // "1" for direct sales or for that one delivery local, and "2" for everything
                // else. The submitted comprobante field therefore does not follow the comprobanteS
                // argument.
                string comprobanteEfecti = (VD != "" || local == "DeliveryCovina") ? "1" : "2";

                // The form is built and sent only when a buyer id was found.
                if (idRUC != "")
                {
                    // Read on each call. If the setting is missing, the URL is null and the upload
                    // throws, which the catch logs.
                    string _URL = System.Configuration.ConfigurationManager.AppSettings["UrlPedidos"];
                    WebClient _WebClient = new WebClient();
                    NameValueCollection _NameValueCollection = new NameValueCollection();
                    // The form always carries the action "pCatalogo", type "2", paid "1", delivery
                    // "0" and currency "PEN". Only the fields that follow vary with the input.
                    _NameValueCollection.Add("a", "pCatalogo");
                    _NameValueCollection.Add("canal", canal);
                    _NameValueCollection.Add("tipo", "2");
                    _NameValueCollection.Add("fpago", formaDeVenta);
                    _NameValueCollection.Add("pagado", "1");
                    // The identifier is trimmed before sending. A RUC with stray spaces is still
                    // sent clean, while the untrimmed value was the one passed to ObtenerIdRUC.
                    _NameValueCollection.Add("ruc", rucDestino.Trim());
                    _NameValueCollection.Add("local", local);
                    // The same local fills both the local and the origin local fields.
                    _NameValueCollection.Add("localorg", local);
                    _NameValueCollection.Add("razon", nombreEnvia);
                    // The cleaned buyer address fills "dir_ruc", while DireccionRUC reaches only
                    // the RUC lookup.
                    _NameValueCollection.Add("dir_ruc", direccionComprador);
                    _NameValueCollection.Add("log", "Multinivel");
                    _NameValueCollection.Add("not", not);
                    _NameValueCollection.Add("delivery", "0");
                    _NameValueCollection.Add("dir", dir);
                    _NameValueCollection.Add("ubi", ubi);
                    _NameValueCollection.Add("ref", refe);
                    _NameValueCollection.Add("moneda", "PEN");
                    // The whole row list travels as one JSON string in a single form field.
                    _NameValueCollection.Add("prod", productosPS);
                    _NameValueCollection.Add("comprobante", comprobanteEfecti);
                    _NameValueCollection.Add("idpuntov", PV);
                    _NameValueCollection.Add("idruc", idRUC);
                    _NameValueCollection.Add("fpagodet", CIP);

                    // "idmove" is added only when idMove is not exactly empty, which matches the
                    // sales mode picked above.
                    if (idMove != "")
                    {
                        _NameValueCollection.Add("idmove", idMove);
                    }

                    // UploadValues sends the collection as an application/x-www-form-urlencoded
                    // POST and blocks until the reply arrives. An HTTP error status or a network
                    // failure throws a WebException, which the catch logs.
                    byte[] _ResponseInBytes = _WebClient.UploadValues(_URL, "POST", _NameValueCollection);
                    // The reply bytes are always decoded as UTF-8, whatever charset the server
                    // declares.
                    string txtResponse = Encoding.UTF8.GetString(_ResponseInBytes);
                    // Surrounding whitespace is trimmed from a non-empty reply, which becomes the
                    // return value. An empty reply returns a second fixed placeholder, and
                    // whitespace-only text is returned as an empty string.
                    comprobante = txtResponse != "" ? txtResponse.Trim() : "99995555";
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging. The log call gets a fixed first
                // argument, the current time minus two hours, "Error Sistema" followed by CIP, and
                // the exception message. Because the response assignment is the last step in the
                // try, any caught failure returns the initial placeholder.
                ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema" + CIP, ex.Message);
            }

            // One of three outcomes: the server's trimmed reply, the empty-reply placeholder, or
            // the initial value when there was no buyer id or a failure.
            return comprobante;
        }
    }
}
