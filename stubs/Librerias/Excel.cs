// Stand-in for Microsoft.Office.Interop.Excel (Excel over COM, not available here): only the members that
// Autocompletado.CrearArchivoInterop calls. The workbook is kept in memory as an NPOI workbook and SaveAs writes it
// as an .xlsx file.
using NPOI.XSSF.UserModel;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlWBATemplate
    {
        xlWBATWorksheet = -4167
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public interface _Application
    {
        Workbooks Workbooks { get; }
        object ActiveSheet { get; }
        void Quit();
    }

    public class Application : _Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; }
        public object ActiveSheet { get; internal set; }

        public void Quit()
        {
            ActiveSheet = null;
        }
    }

    public class Workbooks
    {
        private readonly Application excel;

        internal Workbooks(Application excel)
        {
            this.excel = excel;
        }

        /// <summary>A new workbook with one sheet, which becomes the application's active sheet.</summary>
        public Workbook Add(object plantilla)
        {
            var libro = new Workbook();
            excel.ActiveSheet = libro.Hoja;
            return libro;
        }
    }

    public class Workbook
    {
        private readonly XSSFWorkbook libro = new XSSFWorkbook();

        internal Workbook()
        {
            Hoja = new Worksheet(libro.CreateSheet("Hoja1"));
        }

        internal Worksheet Hoja { get; }

        /// <summary>
        /// Every argument but Filename is ignored here, so the file is always written as .xlsx;
        /// Excel's SaveAs honors FileFormat and the other options.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            using (var archivo = new FileStream((string)Filename, FileMode.Create, FileAccess.Write))
            {
                libro.Write(archivo);
            }
        }

        public void Close()
        {
            libro.Close();
        }
    }

    public class Worksheet
    {
        internal Worksheet(NPOI.SS.UserModel.ISheet hoja)
        {
            Cells = new Range(hoja);
        }

        public Range Cells { get; }
    }

    /// <summary>The sheet's cells, indexed as Excel does: row from 1, column from 1 or by its letters ("A", "AB").</summary>
    public class Range
    {
        private readonly NPOI.SS.UserModel.ISheet hoja;

        internal Range(NPOI.SS.UserModel.ISheet hoja)
        {
            this.hoja = hoja;
        }

        /// <summary>
        /// Reading gives the cell's text or null, where Excel's Cells indexer gives a Range;
        /// writing stores numbers as numeric cells and everything else as text.
        /// </summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                var celda = hoja.GetRow(System.Convert.ToInt32(RowIndex) - 1)?.GetCell(Columna(ColumnIndex));
                return celda?.ToString();
            }
            set
            {
                int fila = System.Convert.ToInt32(RowIndex) - 1;
                var celda = (hoja.GetRow(fila) ?? hoja.CreateRow(fila)).CreateCell(Columna(ColumnIndex));
                if (value is double || value is int || value is decimal) celda.SetCellValue(System.Convert.ToDouble(value));
                else celda.SetCellValue(System.Convert.ToString(value));
            }
        }

        private static int Columna(object columna)
        {
            if (!(columna is string letras)) return System.Convert.ToInt32(columna) - 1;
            int indice = 0;
            foreach (char letra in letras.ToUpperInvariant()) indice = indice * 26 + (letra - 'A' + 1);
            return indice - 1;
        }
    }
}
