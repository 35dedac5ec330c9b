//------------------------------------------------------------------------------
// Strongly typed access to Resources.resx (the client's strings), in the shape of the
// PublicResXFileCodeGenerator output; public so that MainWindow.xaml can use {x:Static}.
//------------------------------------------------------------------------------

namespace AlarmeMesh.Properties {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("AlarmeMesh.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string CaptionAttention {
            get { return ResourceManager.GetString("CaptionAttention", resourceCulture); }
        }

        public static string CaptionError {
            get { return ResourceManager.GetString("CaptionError", resourceCulture); }
        }

        public static string CaptionInformation {
            get { return ResourceManager.GetString("CaptionInformation", resourceCulture); }
        }

        public static string ErrorAddingUser {
            get { return ResourceManager.GetString("ErrorAddingUser", resourceCulture); }
        }

        public static string ErrorAddingUserExistent {
            get { return ResourceManager.GetString("ErrorAddingUserExistent", resourceCulture); }
        }

        public static string ErrorDuringConnection {
            get { return ResourceManager.GetString("ErrorDuringConnection", resourceCulture); }
        }

        public static string ErrorInApplicationConfiguration {
            get { return ResourceManager.GetString("ErrorInApplicationConfiguration", resourceCulture); }
        }

        public static string ErrorInApplicationConfiguration2 {
            get { return ResourceManager.GetString("ErrorInApplicationConfiguration2", resourceCulture); }
        }

        public static string ErrorInvalidIDRange {
            get { return ResourceManager.GetString("ErrorInvalidIDRange", resourceCulture); }
        }

        public static string ErrorMapDefaultValues {
            get { return ResourceManager.GetString("ErrorMapDefaultValues", resourceCulture); }
        }

        public static string ErrorNoMasterRadiosConfigured {
            get { return ResourceManager.GetString("ErrorNoMasterRadiosConfigured", resourceCulture); }
        }

        public static string ErrorOppeningDB {
            get { return ResourceManager.GetString("ErrorOppeningDB", resourceCulture); }
        }

        public static string ErrorRemovingUserNoUserSelected {
            get { return ResourceManager.GetString("ErrorRemovingUserNoUserSelected", resourceCulture); }
        }

        public static string HintNotReaded {
            get { return ResourceManager.GetString("HintNotReaded", resourceCulture); }
        }

        public static string JFLReturnLeituraModeloFalha {
            get { return ResourceManager.GetString("JFLReturnLeituraModeloFalha", resourceCulture); }
        }

        public static string JFLReturnMessageACK {
            get { return ResourceManager.GetString("JFLReturnMessageACK", resourceCulture); }
        }

        public static string JFLReturnSenhaInvalida {
            get { return ResourceManager.GetString("JFLReturnSenhaInvalida", resourceCulture); }
        }

        public static string LabelCSVFiles {
            get { return ResourceManager.GetString("LabelCSVFiles", resourceCulture); }
        }

        public static string LabelDB {
            get { return ResourceManager.GetString("LabelDB", resourceCulture); }
        }

        public static string LabelPGM {
            get { return ResourceManager.GetString("LabelPGM", resourceCulture); }
        }

        public static string LabelPartition {
            get { return ResourceManager.GetString("LabelPartition", resourceCulture); }
        }

        public static string LabelRSSIGateway {
            get { return ResourceManager.GetString("LabelRSSIGateway", resourceCulture); }
        }

        public static string LabelRSSIRadio {
            get { return ResourceManager.GetString("LabelRSSIRadio", resourceCulture); }
        }

        public static string LabelWaiting {
            get { return ResourceManager.GetString("LabelWaiting", resourceCulture); }
        }

        public static string LabelZone {
            get { return ResourceManager.GetString("LabelZone", resourceCulture); }
        }

        public static string MapContextMenuChangePosition {
            get { return ResourceManager.GetString("MapContextMenuChangePosition", resourceCulture); }
        }

        public static string MapContextMenuFirmware {
            get { return ResourceManager.GetString("MapContextMenuFirmware", resourceCulture); }
        }

        public static string MapContextMenuFirmwareCancel {
            get { return ResourceManager.GetString("MapContextMenuFirmwareCancel", resourceCulture); }
        }

        public static string MapContextMenuFirmwareCheck {
            get { return ResourceManager.GetString("MapContextMenuFirmwareCheck", resourceCulture); }
        }

        public static string MapContextMenuFirmwareInv {
            get { return ResourceManager.GetString("MapContextMenuFirmwareInv", resourceCulture); }
        }

        public static string MapContextMenuFirmwareReceive {
            get { return ResourceManager.GetString("MapContextMenuFirmwareReceive", resourceCulture); }
        }

        public static string MapContextMenuFirmwareSend {
            get { return ResourceManager.GetString("MapContextMenuFirmwareSend", resourceCulture); }
        }

        public static string MapContextMenuInfo {
            get { return ResourceManager.GetString("MapContextMenuInfo", resourceCulture); }
        }

        public static string MapContextMenuUpdateNoise {
            get { return ResourceManager.GetString("MapContextMenuUpdateNoise", resourceCulture); }
        }

        public static string MessageChooseRadioToReceiveFirmware {
            get { return ResourceManager.GetString("MessageChooseRadioToReceiveFirmware", resourceCulture); }
        }

        public static string MessageChooseRadioToSendFirmware {
            get { return ResourceManager.GetString("MessageChooseRadioToSendFirmware", resourceCulture); }
        }

        public static string MessageServerTimeTooDifferent {
            get { return ResourceManager.GetString("MessageServerTimeTooDifferent", resourceCulture); }
        }

        public static string MessageUseRightButtonToDropPin {
            get { return ResourceManager.GetString("MessageUseRightButtonToDropPin", resourceCulture); }
        }

        public static string MsgConfigNotSaved {
            get { return ResourceManager.GetString("MsgConfigNotSaved", resourceCulture); }
        }

        public static string MsgConfigSaved {
            get { return ResourceManager.GetString("MsgConfigSaved", resourceCulture); }
        }

        public static string PGMInput {
            get { return ResourceManager.GetString("PGMInput", resourceCulture); }
        }

        public static string PGMRelay {
            get { return ResourceManager.GetString("PGMRelay", resourceCulture); }
        }

        public static string ParadoxReturnFalhaLogin {
            get { return ResourceManager.GetString("ParadoxReturnFalhaLogin", resourceCulture); }
        }

        public static string ParadoxReturnSenhaInvalida {
            get { return ResourceManager.GetString("ParadoxReturnSenhaInvalida", resourceCulture); }
        }

        public static string StatusBarOffline {
            get { return ResourceManager.GetString("StatusBarOffline", resourceCulture); }
        }

        public static string StatusBarOnline {
            get { return ResourceManager.GetString("StatusBarOnline", resourceCulture); }
        }

        public static string StatusBarRadios {
            get { return ResourceManager.GetString("StatusBarRadios", resourceCulture); }
        }

        public static string StatusBarReceived {
            get { return ResourceManager.GetString("StatusBarReceived", resourceCulture); }
        }

        public static string StatusBarReconnectIn {
            get { return ResourceManager.GetString("StatusBarReconnectIn", resourceCulture); }
        }

        public static string StatusBarSent {
            get { return ResourceManager.GetString("StatusBarSent", resourceCulture); }
        }
    }
}
