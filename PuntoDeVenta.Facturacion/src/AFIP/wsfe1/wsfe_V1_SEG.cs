/*
 * Data contracts for two elements of the FEV1 electronic invoicing service namespace. Tributo
 * carries one tax line: an id, an optional description, a taxable base, a rate and an amount.
 * TributoTipo carries a tax type id with an optional description and validity dates kept as
 * strings. The DataContractSerializer reads and writes both types in SOAP messages. Each setter
 * stores the value and raises PropertyChanged only when it differs from the stored one, and
 * ExtensionData keeps unmapped elements so they survive a read-then-write round trip.
 */
namespace PuntoDeVenta.AFIP.wsfe1 {
    using System.Runtime.Serialization;
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="Tributo")]
    public class Tributo : object, global::System.ComponentModel.INotifyPropertyChanged, global::System.Runtime.Serialization.IExtensibleDataObject {
        
        /// <summary>
        /// NonSerialized keeps this field out of [Serializable] binary serialization. It is filled
        /// only by the data contract serializer, through ExtensionData, with elements that match no
        /// member.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private short IdField;
        
        /// <summary>
        /// OptionalField lets binary deserialization accept streams that lack this field. On the
        /// data contract side Desc is optional as well, since its DataMember is not IsRequired.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescField;
        
        private double BaseImpField;
        
        private double AlicField;
        
        private double ImporteField;

        public Tributo() {
        }
        
        /// <summary>
        /// Browsable(false) hides it from property grids. Setting it raises no PropertyChanged,
        /// unlike the data members.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// IsRequired makes deserialization fail when the Id element is absent. Members with no
        /// Order are written before ordered ones, so the wire order is Id, Desc, BaseImp, Alic,
        /// Importe.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public short Id {
            get {
                return this.IdField;
            }
            set {
                // Value-type Equals is used here, so assigning the number already stored raises
                // nothing.
                if ((this.IdField.Equals(value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged(global::p.hu(1172088140));
                }
            }
        }
        
        /// <summary>
        /// EmitDefaultValue=false omits the element entirely when Desc is null, so a null
        /// description never appears in the message.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
        public string Desc {
            get {
                return this.DescField;
            }
            set {
                // Compares references, not text: assigning an equal string held in a different
                // instance still raises PropertyChanged.
                if ((object.ReferenceEquals(this.DescField, value) != true)) {
                    this.DescField = value;
                    this.RaisePropertyChanged(global::p.hu(1172088075));
                }
            }
        }
        
        /// <summary>
        /// Required doubles fail deserialization when the element is missing, and a value of 0 is
        /// still written because EmitDefaultValue stays true.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public double BaseImp {
            get {
                return this.BaseImpField;
            }
            set {
                // double.Equals treats NaN as equal to NaN, so assigning NaN over NaN raises no
                // notification.
                if ((this.BaseImpField.Equals(value) != true)) {
                    this.BaseImpField = value;
                    this.RaisePropertyChanged(global::p.hu(1172088133));
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public double Alic {
            get {
                return this.AlicField;
            }
            set {
                if ((this.AlicField.Equals(value) != true)) {
                    this.AlicField = value;
                    this.RaisePropertyChanged(global::p.hu(1172087222));
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=4)]
        public double Importe {
            get {
                return this.ImporteField;
            }
            set {
                if ((this.ImporteField.Equals(value) != true)) {
                    this.ImporteField = value;
                    this.RaisePropertyChanged(global::p.hu(1172088187));
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            // Copies the delegate into a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="TributoTipo")]
    public class TributoTipo : object, global::System.ComponentModel.INotifyPropertyChanged, global::System.Runtime.Serialization.IExtensibleDataObject {
        
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private short IdField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FchDesdeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FchHastaField;

        public TributoTipo() {
        }
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Same rules as Tributo.Id: required, and written before the ordered members.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public short Id {
            get {
                return this.IdField;
            }
            set {
                if ((this.IdField.Equals(value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged(global::p.hu(1172088140));
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
        public string Desc {
            get {
                return this.DescField;
            }
            set {
                if ((object.ReferenceEquals(this.DescField, value) != true)) {
                    this.DescField = value;
                    this.RaisePropertyChanged(global::p.hu(1172088075));
                }
            }
        }
        
        /// <summary>
        /// Validity dates are plain strings, not DateTime, so no format is parsed or checked here;
        /// when null they are left out of the message.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2, EmitDefaultValue=false)]
        public string FchDesde {
            get {
                return this.FchDesdeField;
            }
            set {
                if ((object.ReferenceEquals(this.FchDesdeField, value) != true)) {
                    this.FchDesdeField = value;
                    this.RaisePropertyChanged(global::p.hu(1172088126));
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=3, EmitDefaultValue=false)]
        public string FchHasta {
            get {
                return this.FchHastaField;
            }
            set {
                if ((object.ReferenceEquals(this.FchHastaField, value) != true)) {
                    this.FchHastaField = value;
                    this.RaisePropertyChanged(global::p.hu(1172088109));
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Same local-copy pattern as Tributo.RaisePropertyChanged.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
