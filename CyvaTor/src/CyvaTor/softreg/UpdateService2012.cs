namespace CyvaTor.softreg {
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// 更新服务 UpdateService2012.asmx 的代理（只含程序调用的方法）。
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UpdateService2012Soap", Namespace="http://tempuri.org/")]
    public partial class UpdateService2012 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The name passed to Invoke and the order of the object array must match the service
        /// operation and its parameters. The return value is read from index 0.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetLicenseInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public DataSet GetLicenseInfo(string softName, decimal mostlyVersion, decimal version, int sn) {
            object[] results = this.Invoke("GetLicenseInfo", new object[] {softName, mostlyVersion, version, sn});
            // A null DataSet from the service comes back as null; callers test for it.
            return ((DataSet)(results[0]));
        }
        
        /// <summary>
        /// Same pattern as GetLicenseInfo, with versionTypeID and lastVersionDate added in this
        /// order.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetServicePack2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public DataSet GetServicePack2(string softName, decimal mostlyVersion, int versionTypeID, decimal version, int sn, string lastVersionDate) {
            object[] results = this.Invoke("GetServicePack2", new object[] {softName, mostlyVersion, versionTypeID, version, sn, lastVersionDate});
            return ((DataSet)(results[0]));
        }
        
        /// <summary>
        /// Thirteen values in a fixed order. isReg is sent as an int, not a bool.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/InsertUpdateLog", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public bool InsertUpdateLog(string systemName, string adapterName, string macAddress, int sn, string pnpDeviceID, string netConnectionID, int index, string softName, decimal version, string versionType, string cpuID, string cpuName, int isReg) {
            object[] results = this.Invoke("InsertUpdateLog", new object[] {systemName, adapterName, macAddress, sn, pnpDeviceID, netConnectionID, index, softName, version, versionType, cpuID, cpuName, isReg});
            // Unboxing to bool throws if the service returned no value at index 0.
            return ((bool)(results[0]));
        }
    }
    
    public partial class ChangeVersionDateCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        /// <summary>
        /// Completion args keep the results array as given; Result reads index 0.
        /// </summary>
        internal ChangeVersionDateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// RaiseExceptionIfNecessary throws when the call failed or was cancelled, so Result is
        /// readable only after a successful call.
        /// </summary>
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    public partial class GetErrorCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetErrorCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    public partial class GetLicenseInfoCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetLicenseInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((DataSet)(this.results[0])); } }
    }
    
    public partial class GetNewVersionCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetNewVersionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        /// <summary>
        /// The cast must match the operation's return type, here decimal; a mismatch throws on
        /// read.
        /// </summary>
        public decimal Result { get { this.RaiseExceptionIfNecessary(); return ((decimal)(this.results[0])); } }
    }
    
    public partial class GetServicePackCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetServicePackCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((DataSet)(this.results[0])); } }
    }
    
    public partial class GetServicePack2CompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal GetServicePack2CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public DataSet Result { get { this.RaiseExceptionIfNecessary(); return ((DataSet)(this.results[0])); } }
    }
    
    public partial class InsertUpdateLogCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal InsertUpdateLogCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
}
