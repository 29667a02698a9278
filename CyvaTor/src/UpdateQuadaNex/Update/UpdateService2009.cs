namespace UpdateQuadaNex.Update {
    using System.Data;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// 更新服务的代理（2009 版接口，只含程序调用的方法）；地址由调用者设为选中的服务地址。
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UpdateService2009Soap", Namespace="http://tempuri.org/")]
    public partial class UpdateService2009 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The name passed to Invoke and the order of the arguments must match the service
        /// operation. The return value is read from index 0.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetNewVersion", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public decimal GetNewVersion(string softName, decimal mostlyVersion) {
            object[] results = this.Invoke("GetNewVersion", new object[] {softName, mostlyVersion});
            // Unboxing to decimal throws if no value came back.
            return ((decimal)(results[0]));
        }
        
        /// <summary>
        /// sn is the hash code of the adapter's MAC text. A null result is how the form detects an
        /// unregistered user and switches to GetFalseUserServicePack.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetTrueUserServicePack", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public DataSet GetTrueUserServicePack(string softName, decimal mostlyVersion, int versionTypeID, decimal version, int sn) {
            object[] results = this.Invoke("GetTrueUserServicePack", new object[] {softName, mostlyVersion, versionTypeID, version, sn});
            return ((DataSet)(results[0]));
        }
        
        /// <summary>
        /// Unregistered variant, with no versionTypeID or sn.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetFalseUserServicePack", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public DataSet GetFalseUserServicePack(string softName, decimal mostlyVersion, decimal version) {
            object[] results = this.Invoke("GetFalseUserServicePack", new object[] {softName, mostlyVersion, version});
            return ((DataSet)(results[0]));
        }
        
        /// <summary>
        /// Called only when there are no packs, to compare the server's registration with
        /// web.config.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetCurrentRegInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public DataSet GetCurrentRegInfo(string softName, decimal mostlyVersion, decimal version, int sn) {
            object[] results = this.Invoke("GetCurrentRegInfo", new object[] {softName, mostlyVersion, version, sn});
            return ((DataSet)(results[0]));
        }
        
        /// <summary>
        /// Takes the same thirteen parameters, in the same order, as InsertUpdateLog in the 2012
        /// proxy.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/InsertUpdateLog", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public bool InsertUpdateLog(string systemName, string adapterName, string macAddress, int sn, string pnpDeviceID, string netConnectionID, int index, string softName, decimal version, string versionType, string cpuID, string cpuName, int isReg) {
            object[] results = this.Invoke("InsertUpdateLog", new object[] {systemName, adapterName, macAddress, sn, pnpDeviceID, netConnectionID, index, softName, version, versionType, cpuID, cpuName, isReg});
            return ((bool)(results[0]));
        }
    }
}
