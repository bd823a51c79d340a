using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;

namespace velvitra
{
    /// <summary>
    /// One .inf of a bundle: its own bytes, the data file it names, and the inf that follows it
    /// in a chain (NEXT), if any.
    /// </summary>
    public class inffile
    {
        public int filetype;
        public String version;
        public String filename;
        public byte[] infdata;
        public byte[] filedata;
        public inffile nextInfFile;
    }

    /// <summary>
    /// Reads a firmware bundle: a zip of .inf files of KEY=VALUE lines (TYPE, VERSION, FILE and
    /// an optional NEXT). inffileList holds the infs that no other inf names as NEXT. A missing
    /// key, data file or NEXT target throws InvalidDataException.
    /// </summary>
    public class bundlehandler
    {
        public List<inffile> inffileList = new List<inffile>();

        public bundlehandler(String path)
        {
            Dictionary<String, inffile> infs = new Dictionary<String, inffile>();
            Dictionary<inffile, String> next = new Dictionary<inffile, String>();
            using (ZipFile zip = ZipFile.Read(path))
            {
                foreach (ZipEntry entry in zip.Entries.Where(e => e.FileName.EndsWith(".inf", StringComparison.OrdinalIgnoreCase)))
                {
                    inffile inf = new inffile() { infdata = readEntry(entry) };
                    Dictionary<String, String> keys = new Dictionary<String, String>();
                    foreach (String line in Encoding.UTF8.GetString(inf.infdata).Split('\n'))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0)
                            keys[line.Substring(0, eq).Trim().ToUpperInvariant()] = line.Substring(eq + 1).Trim();
                    }
                    if (!keys.ContainsKey("TYPE") || !int.TryParse(keys["TYPE"], out inf.filetype) || !keys.ContainsKey("VERSION") || !keys.ContainsKey("FILE"))
                        throw new InvalidDataException(entry.FileName + ": TYPE, VERSION or FILE missing");
                    inf.version = keys["VERSION"];
                    inf.filename = keys["FILE"];
                    if (!zip.ContainsEntry(inf.filename))
                        throw new InvalidDataException(entry.FileName + ": no file " + inf.filename + " in bundle");
                    inf.filedata = readEntry(zip[inf.filename]);
                    if (keys.ContainsKey("NEXT"))
                        next[inf] = keys["NEXT"];
                    infs[entry.FileName] = inf;
                }
            }
            foreach (KeyValuePair<inffile, String> link in next)
            {
                if (!infs.ContainsKey(link.Value))
                    throw new InvalidDataException("NEXT names a missing inf " + link.Value);
                link.Key.nextInfFile = infs[link.Value];
            }
            inffileList = infs.Where(p => !next.ContainsValue(p.Key)).Select(p => p.Value).ToList();
        }

        private static byte[] readEntry(ZipEntry entry)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                entry.Extract(ms);
                return ms.ToArray();
            }
        }
    }
}
