// Stand-in for the report printer behind BaseOp.Print, which is not available here: it writes the
// data set it is handed as XML to <report>.xml in the export folder ([EXPORT] DefaultDir).
using System.Data;
using System.IO;

namespace BaseClient
{
    internal static class ReportPrinter
    {
        internal static void Print(DataSet arg_data, string arg_report)
        {
            arg_data.WriteXml(Path.Combine(PublicClass.GetDefaultDir(), arg_report + ".xml"), XmlWriteMode.WriteSchema);
        }
    }
}
