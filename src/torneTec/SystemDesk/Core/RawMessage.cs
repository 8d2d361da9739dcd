using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace torneTec.SystemDesk.Core
{
    /// <summary>
    /// A message to the user. Its text is looked up in the message catalogue by module, sub-module
    /// and code, and its parameters fill the text's {0}, {1}, ... placeholders.
    /// </summary>
    public class RawMessage
    {
        public RawMessage(Severity severity)
        {
            Severity = severity;
            DefaultButton = torneTec.Common.MessageHandler.DialogResultCode.Yes;
        }

        public Severity Severity { get; private set; }

        public string ModuleName { get; set; }

        public int MainModuleNumber { get; set; }

        public int SubModuleNumber { get; set; }

        public int MessageCode { get; set; }

        public DialogFormat DialogFormat { get; set; }

        /// <summary>
        /// The button that is the default when the message is displayed.
        /// </summary>
        public torneTec.Common.MessageHandler.DialogResultCode DefaultButton { get; set; }

        public void AddParameter(string parameter)
        {
            parameters.Add(parameter);
        }

        /// <summary>
        /// Gets the text of the message: the catalogue's text with the parameters filled in.
        /// </summary>
        public string Text
        {
            get
            {
                string format;
                if (!Catalogue.TryGetValue(MainModuleNumber + "/" + SubModuleNumber + "/" + MessageCode, out format))
                {
                    format = ModuleName + " " + MainModuleNumber + "/" + SubModuleNumber + "/" + MessageCode;
                }
                return string.Format(CultureInfo.CurrentCulture, format, parameters.ToArray());
            }
        }

        /// <summary>
        /// The message catalogue, read once from the embedded Messages.xml.
        /// </summary>
        private static Dictionary<string, string> Catalogue
        {
            get
            {
                if (catalogue == null)
                {
                    var texts = new Dictionary<string, string>();
                    var document = new XmlDocument();
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("torneTec.SystemDesk.Core.Messages.xml"))
                    {
                        document.Load(stream);
                    }
                    foreach (XmlElement message in document.DocumentElement.GetElementsByTagName("message"))
                    {
                        texts[message.GetAttribute("module") + "/" + message.GetAttribute("subModule") + "/" + message.GetAttribute("code")] = message.InnerText;
                    }
                    catalogue = texts;
                }
                return catalogue;
            }
        }

        private static Dictionary<string, string> catalogue;
        private readonly List<string> parameters = new List<string>();
    }
}
