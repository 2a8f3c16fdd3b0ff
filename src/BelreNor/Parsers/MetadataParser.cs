using System;

namespace BelreNor.Parsers
{
    public class MetadataParser
    {
        public static string ParseFromString(string fileName, string[] metaDataList)
        {
            if (fileName == null) throw new ArgumentException("fileName passed null.");
  
            foreach (string m in metaDataList)
            {
                string s = getMetadataContentForFile(m, fileName.ToLower().Trim());
                if (!string.IsNullOrEmpty(s)) return s;
            }

            return string.Empty;
        }

        private static string getMetadataContentForFile(string metaData, string fileName)
        {
            int t;
            t = metaData.IndexOf("--");
            if (t < 2) throw new FormatException("Mock config MetaData does not adheres to expected format.");

            string f = metaData.Substring(1, t - 2).ToLower();

            string a = string.Empty;
            if (f == fileName)
                a = metaData.Substring(t, metaData.Length - t);

            return a;
        }
   }
}
