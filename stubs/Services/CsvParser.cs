// Stand-in of the Ideafixxxer CsvParser: Parse hands the text on to .NET's own Microsoft.VisualBasic.FileIO.TextFieldParser.
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace Ideafixxxer.CsvParser
{
    public class CsvParser
    {
        // One array per row; quoted fields are unquoted, empty cells kept as "", blank lines skipped.
        public string[][] Parse(string csv)
        {
            List<string[]> rows = new List<string[]>();
            using (TextFieldParser parser = new TextFieldParser(new StringReader(csv ?? "")))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TrimWhiteSpace = false;
                while (!parser.EndOfData)
                {
                    string[] row = parser.ReadFields();
                    if (row != null) rows.Add(row);
                }
            }
            return rows.ToArray();
        }
    }
}
