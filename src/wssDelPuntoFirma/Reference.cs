namespace AlleVel.wssDelPuntoFirma {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2612.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="wssDelPuntoFirmaSoap", Namespace="http://www.calmezo.cl/wssDelPuntoFirma")]
    public partial class wssDelPuntoFirma : Microsoft.Web.Services3.WebServicesClientProtocol {
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.calmezo.cl/wssDelPuntoFirma/SolicitaFirma", RequestNamespace="http://www.calmezo.cl/wssDelPuntoFirma", ResponseNamespace="http://www.calmezo.cl/wssDelPuntoFirma", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RespSoliFir SolicitaFirma(RespFirmHuell RespFirmHuell) {
            object[] results = this.Invoke("SolicitaFirma", new object[] {
                        RespFirmHuell});
            return ((RespSoliFir)(results[0]));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.calmezo.cl/wssDelPuntoFirma")]
    public class RespFirmHuell {
        
        private string codi_emexField;
        
        private int codi_emprField;
        
        private int corr_certField;
        
        private string rutt_persField;
        
        private string nomb_persField;
        
        private string moti_firmField;
        
        private string loca_firmField;
        
        private System.DateTime fech_certField;
        
        private int corr_docuField;
        
        private string codi_appsField;
        
        private string nume_seriField;
        
        private string huel_clobField;
        
        private string docu_clob_sin_fField;
        
        private string docu_clob_con_fField;
        
        private string codi_estaField;
        
        private string codi_usuaField;
        
        private string codi_passField;
        
        private string firm_usuaField;
        
        private string tipo_firmField;
        
        public string codi_emex {
            get {
                return this.codi_emexField;
            }
            set {
                this.codi_emexField = value;
            }
        }
        
        public int codi_empr {
            get {
                return this.codi_emprField;
            }
            set {
                this.codi_emprField = value;
            }
        }
        
        public int corr_cert {
            get {
                return this.corr_certField;
            }
            set {
                this.corr_certField = value;
            }
        }
        
        public string rutt_pers {
            get {
                return this.rutt_persField;
            }
            set {
                this.rutt_persField = value;
            }
        }
        
        public string nomb_pers {
            get {
                return this.nomb_persField;
            }
            set {
                this.nomb_persField = value;
            }
        }
        
        public string moti_firm {
            get {
                return this.moti_firmField;
            }
            set {
                this.moti_firmField = value;
            }
        }
        
        public string loca_firm {
            get {
                return this.loca_firmField;
            }
            set {
                this.loca_firmField = value;
            }
        }
        
        public System.DateTime fech_cert {
            get {
                return this.fech_certField;
            }
            set {
                this.fech_certField = value;
            }
        }
        
        public int corr_docu {
            get {
                return this.corr_docuField;
            }
            set {
                this.corr_docuField = value;
            }
        }
        
        public string codi_apps {
            get {
                return this.codi_appsField;
            }
            set {
                this.codi_appsField = value;
            }
        }
        
        public string nume_seri {
            get {
                return this.nume_seriField;
            }
            set {
                this.nume_seriField = value;
            }
        }
        
        public string huel_clob {
            get {
                return this.huel_clobField;
            }
            set {
                this.huel_clobField = value;
            }
        }
        
        public string docu_clob_sin_f {
            get {
                return this.docu_clob_sin_fField;
            }
            set {
                this.docu_clob_sin_fField = value;
            }
        }
        
        public string docu_clob_con_f {
            get {
                return this.docu_clob_con_fField;
            }
            set {
                this.docu_clob_con_fField = value;
            }
        }
        
        public string codi_esta {
            get {
                return this.codi_estaField;
            }
            set {
                this.codi_estaField = value;
            }
        }
        
        public string codi_usua {
            get {
                return this.codi_usuaField;
            }
            set {
                this.codi_usuaField = value;
            }
        }
        
        public string codi_pass {
            get {
                return this.codi_passField;
            }
            set {
                this.codi_passField = value;
            }
        }
        
        public string firm_usua {
            get {
                return this.firm_usuaField;
            }
            set {
                this.firm_usuaField = value;
            }
        }
        
        public string tipo_firm {
            get {
                return this.tipo_firmField;
            }
            set {
                this.tipo_firmField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.calmezo.cl/wssDelPuntoFirma")]
    public class ReprLegaBE {
        
        private string cODI_EMEXField;
        
        private string cODI_PERSField;
        
        private string cORR_REPRField;
        
        private string nOMB_REPRField;
        
        private string dESC_REPRField;
        
        private string rUTT_REPRField;
        
        private string rUDV_REPRField;
        
        private string pRC_CREATE_REPR_LEGAField;
        
        private string pRC_READ_REPR_LEGAField;
        
        private string pRC_UPDATE_REPR_LEGAField;
        
        private string pRC_DELETE_REPR_LEGAField;
        
        public string CODI_EMEX {
            get {
                return this.cODI_EMEXField;
            }
            set {
                this.cODI_EMEXField = value;
            }
        }
        
        public string CODI_PERS {
            get {
                return this.cODI_PERSField;
            }
            set {
                this.cODI_PERSField = value;
            }
        }
        
        public string CORR_REPR {
            get {
                return this.cORR_REPRField;
            }
            set {
                this.cORR_REPRField = value;
            }
        }
        
        public string NOMB_REPR {
            get {
                return this.nOMB_REPRField;
            }
            set {
                this.nOMB_REPRField = value;
            }
        }
        
        public string DESC_REPR {
            get {
                return this.dESC_REPRField;
            }
            set {
                this.dESC_REPRField = value;
            }
        }
        
        public string RUTT_REPR {
            get {
                return this.rUTT_REPRField;
            }
            set {
                this.rUTT_REPRField = value;
            }
        }
        
        public string RUDV_REPR {
            get {
                return this.rUDV_REPRField;
            }
            set {
                this.rUDV_REPRField = value;
            }
        }
        
        public string PRC_CREATE_REPR_LEGA {
            get {
                return this.pRC_CREATE_REPR_LEGAField;
            }
            set {
                this.pRC_CREATE_REPR_LEGAField = value;
            }
        }
        
        public string PRC_READ_REPR_LEGA {
            get {
                return this.pRC_READ_REPR_LEGAField;
            }
            set {
                this.pRC_READ_REPR_LEGAField = value;
            }
        }
        
        public string PRC_UPDATE_REPR_LEGA {
            get {
                return this.pRC_UPDATE_REPR_LEGAField;
            }
            set {
                this.pRC_UPDATE_REPR_LEGAField = value;
            }
        }
        
        public string PRC_DELETE_REPR_LEGA {
            get {
                return this.pRC_DELETE_REPR_LEGAField;
            }
            set {
                this.pRC_DELETE_REPR_LEGAField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.calmezo.cl/wssDelPuntoFirma")]
    public class RespGuarDocu {
        
        private string estadoField;
        
        private string mensajeField;
        
        public string Estado {
            get {
                return this.estadoField;
            }
            set {
                this.estadoField = value;
            }
        }
        
        public string Mensaje {
            get {
                return this.mensajeField;
            }
            set {
                this.mensajeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.calmezo.cl/wssDelPuntoFirma")]
    public class RespSoliFir {
        
        private string estadoField;
        
        private string mensajeField;
        
        public string Estado {
            get {
                return this.estadoField;
            }
            set {
                this.estadoField = value;
            }
        }
        
        public string Mensaje {
            get {
                return this.mensajeField;
            }
            set {
                this.mensajeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.calmezo.cl/wssDelPuntoFirma")]
    public class RespSoliPdf {
        
        private string estadoField;
        
        private string tipoCntrField;
        
        private string mensajeField;
        
        private string archivoPDFField;
        
        public string Estado {
            get {
                return this.estadoField;
            }
            set {
                this.estadoField = value;
            }
        }
        
        public string TipoCntr {
            get {
                return this.tipoCntrField;
            }
            set {
                this.tipoCntrField = value;
            }
        }
        
        public string Mensaje {
            get {
                return this.mensajeField;
            }
            set {
                this.mensajeField = value;
            }
        }
        
        public string ArchivoPDF {
            get {
                return this.archivoPDFField;
            }
            set {
                this.archivoPDFField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.calmezo.cl/wssDelPuntoFirma")]
    public class PosiFirma {
        
        private bool vVisiField;
        
        private float vURXField;
        
        private float vLLXField;
        
        private float vURYField;
        
        private float vLLYField;
        
        private string vPAGField;
        
        private string mensajeField;
        
        public bool vVisi {
            get {
                return this.vVisiField;
            }
            set {
                this.vVisiField = value;
            }
        }
        
        public float vURX {
            get {
                return this.vURXField;
            }
            set {
                this.vURXField = value;
            }
        }
        
        public float vLLX {
            get {
                return this.vLLXField;
            }
            set {
                this.vLLXField = value;
            }
        }
        
        public float vURY {
            get {
                return this.vURYField;
            }
            set {
                this.vURYField = value;
            }
        }
        
        public float vLLY {
            get {
                return this.vLLYField;
            }
            set {
                this.vLLYField = value;
            }
        }
        
        public string vPAG {
            get {
                return this.vPAGField;
            }
            set {
                this.vPAGField = value;
            }
        }
        
        public string Mensaje {
            get {
                return this.mensajeField;
            }
            set {
                this.mensajeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.calmezo.cl/wssDelPuntoFirma")]
    public class RespCodiApps {
        
        private string codi_appsField;
        
        private string codi_estaField;
        
        private string codi_esta1Field;
        
        private string mensajeField;
        
        public string codi_apps {
            get {
                return this.codi_appsField;
            }
            set {
                this.codi_appsField = value;
            }
        }
        
        public string codi_esta {
            get {
                return this.codi_estaField;
            }
            set {
                this.codi_estaField = value;
            }
        }
        
        public string codi_esta1 {
            get {
                return this.codi_esta1Field;
            }
            set {
                this.codi_esta1Field = value;
            }
        }
        
        public string Mensaje {
            get {
                return this.mensajeField;
            }
            set {
                this.mensajeField = value;
            }
        }
    }
}
