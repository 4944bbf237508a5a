/*
 * Holds the application design document given at construction and hands it to the configuration
 * data server through TypeDataDocument. Every read of that property first reports 100 percent
 * through ProgressChanged, so a subscribed ProgressBarController fills up at the moment the
 * document is fetched. CDSTypeDataDispatcher_v6 adds nothing but its constructor.
 */
using System;
using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// Hands the IED's application design document to the configuration data server.
    /// </summary>
    public class CDSTypeDataDispatcher : IPCMCDSTypeData, IProgressReportingDispatcher
    {
        private readonly XmlDocument _typeDataDocument;

        public CDSTypeDataDispatcher(XmlDocument typeDataDocument)
        {
            _typeDataDocument = typeDataDocument;
        }

        public event Action<int> ProgressChanged;

        public XmlDocument TypeDataDocument
        {
            get
            {
                ReportProgress(100);
                return _typeDataDocument;
            }
        }

        protected void ReportProgress(int percent)
        {
            // With no subscriber, nothing is raised.
            if (ProgressChanged != null) ProgressChanged(percent);
        }
    }

    /// <summary>For frames from 4.8, with easy GOOSE engineering.</summary>
    public class CDSTypeDataDispatcher_v6 : CDSTypeDataDispatcher
    {
        public CDSTypeDataDispatcher_v6(XmlDocument typeDataDocument) : base(typeDataDocument) { }
    }
}
