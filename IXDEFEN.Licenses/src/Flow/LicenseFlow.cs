using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace IXDEFEN.Licenses.Flow
{
    /// <summary>
    /// Steps through activation: a serial number, then the server's activation of it; when the
    /// server doesn't answer, an activation ID got elsewhere for this computer's ID. Deactivation
    /// is the server's release of the activation, in one step. Properties: "serialNumber",
    /// "computerID", "activationID" (strings) and "requestResult" (boxed int).
    /// </summary>
    public class LicenseFlow : IDisposable
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        private FlowElement? _element;

        public LicenseFlow(ILicense license, FlowType flowType)
        {
            FlowType = flowType;
            _properties["serialNumber"] = license.SerialNumber;
            _properties["computerID"] = ComputerID();
        }

        public FlowType FlowType { get; }

        public object GetProperty(string name)
        {
            return _properties.TryGetValue(name, out object value) ? value : null;
        }

        public void SetProperty(string name, object value)
        {
            _properties[name] = value;
        }

        public Task<FlowElement> NextElementAsync()
        {
            return Task.Run(() =>
            {
                _element = NextElement();
                return _element.Value;
            });
        }

        public void Dispose()
        {
        }

        private FlowElement NextElement()
        {
            string serialNumber = (string)GetProperty("serialNumber");
            string computerID = (string)GetProperty("computerID");
            if (FlowType == FlowType.Deactivate)
            {
                // One step: the server releases this computer's activation.
                LicenseServer.Deactivate(serialNumber, computerID);
                return FlowElement.ActivateCompleteRequest;
            }

            switch (_element)
            {
                case FlowElement.ActivateActivityRequest:
                    return Activate(() => LicenseServer.Activate(serialNumber, computerID));

                case FlowElement.ActivateWebRequest when GetProperty("activationID") is string activationID:
                    // Each activation ID is tried once; with none, the next step retries the server.
                    _properties.Remove("activationID");
                    return Activate(() => LicenseServer.Activate(serialNumber, computerID, activationID));

                case FlowElement.ActivateCompleteRequest:
                    return FlowElement.ActivateCompleteRequest;

                default:
                    return string.IsNullOrEmpty(serialNumber) ? FlowElement.SerialNumberNotFoundRequest : FlowElement.ActivateActivityRequest;
            }
        }

        private static FlowElement Activate(Action request)
        {
            try
            {
                request();
                return FlowElement.ActivateCompleteRequest;
            }
            catch (WebException)
            {
                return FlowElement.ActivateWebRequest;
            }
        }

        /// <summary>
        /// Twenty hex digits from a hash of the computer's name, in groups of five.
        /// </summary>
        private static string ComputerID()
        {
            using (SHA256 sha = SHA256.Create())
            {
                string hex = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)), 0, 10).Replace("-", "");
                return string.Join("-", hex.Substring(0, 5), hex.Substring(5, 5), hex.Substring(10, 5), hex.Substring(15, 5));
            }
        }
    }
}
