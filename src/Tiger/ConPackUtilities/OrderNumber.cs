/*
 * Reads an order code against the ConnPack's order code table. The table is parsed once per path
 * and shared by all instances. Product type codes and option configurations are copied from it
 * into per-instance lists, and a configuration is chosen by the order code's fourth character.
 * Init_ProductTypes must run before GetConfiguration_of_OrderCode, because that method fills the
 * options itself but not the product types, and with an empty product list every code is rejected.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public class OptionSetConfiguration
    {
        public string Option { get; set; }
        public string LayoutFile { get; set; }
    }

    /// <summary>
    /// An order code read against the order code table of the ConnPack.
    /// </summary>
    public class OrderNumber
    {
        /// <summary>
        /// Keyed by the full path of OrderCodes.xml, so ConnPacks in different directories keep
        /// separate tables; concurrent callers may parse a file twice, but all of them get the one
        /// stored document.
        /// </summary>
        private static readonly ConcurrentDictionary<string, XDocument> Tables = new ConcurrentDictionary<string, XDocument>();
        private List<string> _productTypes = new List<string>();
        private List<OptionSetConfiguration> _options = new List<OptionSetConfiguration>();
        private string _orderCode = string.Empty;

        /// <summary>
        /// A migrated IED keeps the order code it was migrated with in TIGER_CONF.ICMOrderCode.
        /// </summary>
        public static bool TryGetICMOrderCode(IPCMNavigatorStructureObject iedNso, out string icmOrderCode)
        {
            object value = null;
            // A missing table or property, or a value that is not a string, gives null; an empty
            // string also counts as absent, so the method returns false.
            icmOrderCode = iedNso.TryGetPropertyValue("ICMOrderCode", "TIGER_CONF", ref value) ? value as string : null;
            return !string.IsNullOrEmpty(icmOrderCode);
        }

        /// <summary>
        /// The order code table of the ConnPack, read once.
        /// </summary>
        internal static XDocument LoadTable(IPCMNavigatorStructureObject nso)
        {
            // If the load throws, nothing is stored, so the next call tries the file again.
            return Tables.GetOrAdd(Path.Combine(ConPackUtilities.GetDescriptionFileDirectory(nso), "OrderCodes.xml"), XDocument.Load);
        }

        public void Xml_LoadProductTypeCodesDoc(IPCMNavigatorStructureObject nso)
        {
            LoadTable(nso);
        }

        public void Init_ProductTypes(IPCMNavigatorStructureObject nso)
        {
            _productTypes = LoadTable(nso).Root.Elements("ProductType").Select(p => (string)p.Attribute("code")).ToList();
        }

        public void InitOptions(IPCMNavigatorStructureObject nso)
        {
            _options = LoadTable(nso).Root.Elements("Configuration")
                .Select(c => new OptionSetConfiguration { Option = (string)c.Attribute("option"), LayoutFile = (string)c.Attribute("layoutFile") }).ToList();
        }

        public void Set(string orderCode)
        {
            // Null is stored as empty, so Get never returns null.
            _orderCode = orderCode ?? string.Empty;
        }

        public string Get()
        {
            return _orderCode;
        }

        /// <summary>
        /// The configuration is named by the fourth character of the order code.
        /// </summary>
        public OptionSetConfiguration GetConfiguration_of_OrderCode(IPCMNavigatorStructureObject nso, string orderCode)
        {
            if (_options.Count == 0) InitOptions(nso);
            // The length check comes before Substring so short codes fail with this message.
            // Example: with product type "ABC", code "ABCD" passes because it starts with "ABC".
            if (orderCode.Length < 4 || !_productTypes.Any(orderCode.StartsWith))
                throw new ArgumentException("Not a REU615 order code: " + orderCode);
            // For "ABCD", Substring(3, 1) is "D", and the first configuration whose option is "D"
            // wins.
            var configuration = _options.FirstOrDefault(o => o.Option == orderCode.Substring(3, 1));
            if (configuration == null)
                throw new ArgumentException("No configuration for order code " + orderCode);
            return configuration;
        }
    }
}
