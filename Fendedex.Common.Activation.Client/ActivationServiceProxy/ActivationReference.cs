namespace Fendedex.Common.Activation.Client.ActivationServiceProxy {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Xml.Schema;
    using Microsoft.Web.Services3;
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.fendedex.com/Common/Activation/2006/07")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public class MonthlyActivationRequest {
        
        private System.Guid serialNumberField;
        
        private string hardwareIdField;
        
        private string contextField;
        
        /// <remarks/>
        public System.Guid SerialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
        
        /// <remarks/>
        public string HardwareId {
            get {
                return this.hardwareIdField;
            }
            set {
                this.hardwareIdField = value;
            }
        }
        
        /// <remarks/>
        public string Context {
            get {
                return this.contextField;
            }
            set {
                this.contextField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.fendedex.com/Common/Activation/2006/07")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public class ExpiryDateActivationRequest {
        
        private System.Guid serialNumberField;
        
        private string hardwareIdField;
        
        private string expiryDateField;
        
        private string contextField;
        
        private string passCodeField;
        
        /// <remarks/>
        public System.Guid SerialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
        
        /// <remarks/>
        public string HardwareId {
            get {
                return this.hardwareIdField;
            }
            set {
                this.hardwareIdField = value;
            }
        }
        
        /// <remarks/>
        public string ExpiryDate {
            get {
                return this.expiryDateField;
            }
            set {
                this.expiryDateField = value;
            }
        }
        
        /// <remarks/>
        public string Context {
            get {
                return this.contextField;
            }
            set {
                this.contextField = value;
            }
        }
        
        /// <remarks/>
        public string PassCode {
            get {
                return this.passCodeField;
            }
            set {
                this.passCodeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ActivationServiceSoap", Namespace="http://schemas.fendedex.com/Common/Activation/2006/07")]
    public partial class ActivationService : WebServicesClientProtocol {
        
        /// <remarks/>
        public ActivationService() {
            this.Url = "http://activation.fendedex.com/ActivationService.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.fendedex.com/Common/Activation/2006/07/ActivateLicense", RequestNamespace="http://schemas.fendedex.com/Common/Activation/2006/07", ResponseNamespace="http://schemas.fendedex.com/Common/Activation/2006/07", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ActivationResponse ActivateLicense(MonthlyActivationRequest request) {
            object[] results = this.Invoke("ActivateLicense", new object[] {
                        request});
            return ((ActivationResponse)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.fendedex.com/Common/Activation/2006/07")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    public class ActivationResponse {
        
        private string licenseField;
        
        /// <remarks/>
        public string License {
            get {
                return this.licenseField;
            }
            set {
                this.licenseField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public class ActivateLicenseWithExpiryDateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ActivateLicenseWithExpiryDateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public ActivationResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ActivationResponse)(this.results[0]));
            }
        }
    }
}
