/*
 * Holds one row of the order code table: the code, its IED version and its ConnPack version, all
 * kept as strings.
 */
using System;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// One IED version of the order code table.
    /// </summary>
    public class OrderCodeVersionInfo
    {
        public OrderCodeVersionInfo(string code, string iedVersion, string conPackVersion)
        {
            Code = code;
            IED_Version = iedVersion;
            ConPack_Version = conPackVersion;
        }

        public string Code { get; private set; }
        public string IED_Version { get; private set; }
        public string ConPack_Version { get; private set; }

        public Version IEDVersion
        {
            // The string is parsed on every read, so "3.0" gives 3.0 for CheckConfiguration's
            // comparison; a malformed version throws here, not in the constructor.
            get { return new Version(IED_Version); }
        }
    }
}
