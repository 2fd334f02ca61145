// Stand-in of Unity's WWWForm: keeps the fields and binary data added to it (the Facebook stand-in prints them).
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        internal class Binary { public string FieldName, FileName; public byte[] Contents; }
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        internal readonly List<Binary> Binaries = new List<Binary>();

        public void AddField(string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            Binaries.Add(new Binary { FieldName = fieldName, Contents = contents, FileName = fileName });
        }
    }
}
