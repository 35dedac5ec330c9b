//------------------------------------------------------------------------------
// Strongly typed access to Resources.resx (embedded as Common.Properties.Resources.resources).
//------------------------------------------------------------------------------

namespace Common.Properties {
    using System;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class Resources {

        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new ResourceManager("Common.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compatec: informações da central lidas.
        /// </summary>
        public static string CompatecReturnInfoGet {
            get {
                return ResourceManager.GetString("CompatecReturnInfoGet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compatec: comando aceito.
        /// </summary>
        public static string CompatecReturnMessageACK {
            get {
                return ResourceManager.GetString("CompatecReturnMessageACK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compatec: setores lidos.
        /// </summary>
        public static string CompatecReturnSetorGet {
            get {
                return ResourceManager.GetString("CompatecReturnSetorGet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Controladora: erro B.
        /// </summary>
        public static string ControllerErrorB {
            get {
                return ResourceManager.GetString("ControllerErrorB", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Controladora: erro C.
        /// </summary>
        public static string ControllerErrorC {
            get {
                return ResourceManager.GetString("ControllerErrorC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Controladora: erro E.
        /// </summary>
        public static string ControllerErrorE {
            get {
                return ResourceManager.GetString("ControllerErrorE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Controladora: erro N.
        /// </summary>
        public static string ControllerErrorN {
            get {
                return ResourceManager.GetString("ControllerErrorN", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to O rádio mestre precisa de um endereço IP ou de uma porta serial.
        /// </summary>
        public static string ErrorMasterRadioNeedIPorSerial {
            get {
                return ResourceManager.GetString("ErrorMasterRadioNeedIPorSerial", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mensagem com erro de CRC.
        /// </summary>
        public static string ErrorMessageWithCRCError {
            get {
                return ResourceManager.GetString("ErrorMessageWithCRCError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Evento desconhecido.
        /// </summary>
        public static string EventUnknown {
            get {
                return ResourceManager.GetString("EventUnknown", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bypass do relé.
        /// </summary>
        public static string FlagBypassRele {
            get {
                return ResourceManager.GetString("FlagBypassRele", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tensão de linha.
        /// </summary>
        public static string FlagLineVoltage {
            get {
                return ResourceManager.GetString("FlagLineVoltage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sem comunicação com a automação.
        /// </summary>
        public static string FlagNoCommAutomation {
            get {
                return ResourceManager.GetString("FlagNoCommAutomation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string FlagOK {
            get {
                return ResourceManager.GetString("FlagOK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recebendo Contact ID.
        /// </summary>
        public static string FlagReceivingContactID {
            get {
                return ResourceManager.GetString("FlagReceivingContactID", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to LED apagado.
        /// </summary>
        public static string HintLedOff {
            get {
                return ResourceManager.GetString("HintLedOff", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to LED aceso.
        /// </summary>
        public static string HintLedOn {
            get {
                return ResourceManager.GetString("HintLedOn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Não lido.
        /// </summary>
        public static string HintNotReaded {
            get {
                return ResourceManager.GetString("HintNotReaded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição desarmada.
        /// </summary>
        public static string HintPartitionOff {
            get {
                return ResourceManager.GetString("HintPartitionOff", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição desarmada, disparada.
        /// </summary>
        public static string HintPartitionOffTriggered {
            get {
                return ResourceManager.GetString("HintPartitionOffTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição armada.
        /// </summary>
        public static string HintPartitionOn {
            get {
                return ResourceManager.GetString("HintPartitionOn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição armada (noite).
        /// </summary>
        public static string HintPartitionOnSleep {
            get {
                return ResourceManager.GetString("HintPartitionOnSleep", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição armada (noite), disparada.
        /// </summary>
        public static string HintPartitionOnSleepTriggered {
            get {
                return ResourceManager.GetString("HintPartitionOnSleepTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição armada (stay).
        /// </summary>
        public static string HintPartitionOnStay {
            get {
                return ResourceManager.GetString("HintPartitionOnStay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição armada (stay), disparada.
        /// </summary>
        public static string HintPartitionOnStayTriggered {
            get {
                return ResourceManager.GetString("HintPartitionOnStayTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição armada, disparada.
        /// </summary>
        public static string HintPartitionOnTriggered {
            get {
                return ResourceManager.GetString("HintPartitionOnTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição armando (tempo de saída).
        /// </summary>
        public static string HintPartitionOnWaitExit {
            get {
                return ResourceManager.GetString("HintPartitionOnWaitExit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição armando (tempo de saída), disparada.
        /// </summary>
        public static string HintPartitionOnWaitExitTriggered {
            get {
                return ResourceManager.GetString("HintPartitionOnWaitExitTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PGM desligada.
        /// </summary>
        public static string HintPGMOff {
            get {
                return ResourceManager.GetString("HintPGMOff", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PGM ligada.
        /// </summary>
        public static string HintPGMOn {
            get {
                return ResourceManager.GetString("HintPGMOn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setor desarmado.
        /// </summary>
        public static string HintSetorPartOff {
            get {
                return ResourceManager.GetString("HintSetorPartOff", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setor desarmado, disparado.
        /// </summary>
        public static string HintSetorPartOffTriggered {
            get {
                return ResourceManager.GetString("HintSetorPartOffTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setor armado.
        /// </summary>
        public static string HintSetorPartOn {
            get {
                return ResourceManager.GetString("HintSetorPartOn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setor armado, disparado.
        /// </summary>
        public static string HintSetorPartOnTriggered {
            get {
                return ResourceManager.GetString("HintSetorPartOnTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zona fechada.
        /// </summary>
        public static string HintZoneClosed {
            get {
                return ResourceManager.GetString("HintZoneClosed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zona fechada, anulada.
        /// </summary>
        public static string HintZoneClosedBypassed {
            get {
                return ResourceManager.GetString("HintZoneClosedBypassed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zona fechada, disparada e anulada.
        /// </summary>
        public static string HintZoneClosedTriggByp {
            get {
                return ResourceManager.GetString("HintZoneClosedTriggByp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zona fechada, disparada.
        /// </summary>
        public static string HintZoneClosedTriggered {
            get {
                return ResourceManager.GetString("HintZoneClosedTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zona aberta.
        /// </summary>
        public static string HintZoneOpen {
            get {
                return ResourceManager.GetString("HintZoneOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zona aberta, anulada.
        /// </summary>
        public static string HintZoneOpenedBypassed {
            get {
                return ResourceManager.GetString("HintZoneOpenedBypassed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zona aberta, disparada e anulada.
        /// </summary>
        public static string HintZoneOpenedTriggByp {
            get {
                return ResourceManager.GetString("HintZoneOpenedTriggByp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zona aberta, disparada.
        /// </summary>
        public static string HintZoneOpenedTriggered {
            get {
                return ResourceManager.GetString("HintZoneOpenedTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zona disparada.
        /// </summary>
        public static string HintZoneTriggered {
            get {
                return ResourceManager.GetString("HintZoneTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: partições ativas lidas.
        /// </summary>
        public static string IntelbrasReturnActivePartitions {
            get {
                return ResourceManager.GetString("IntelbrasReturnActivePartitions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: comando aceito.
        /// </summary>
        public static string IntelbrasReturnMessageACK {
            get {
                return ResourceManager.GetString("IntelbrasReturnMessageACK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: falha ao anular zona.
        /// </summary>
        public static string IntelbrasReturnMessageBypassFailure {
            get {
                return ResourceManager.GetString("IntelbrasReturnMessageBypassFailure", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: erro de checksum.
        /// </summary>
        public static string IntelbrasReturnMessageChecksumError {
            get {
                return ResourceManager.GetString("IntelbrasReturnMessageChecksumError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: comando inválido.
        /// </summary>
        public static string IntelbrasReturnMessageInvalidCommand {
            get {
                return ResourceManager.GetString("IntelbrasReturnMessageInvalidCommand", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: central sem partições.
        /// </summary>
        public static string IntelbrasReturnMessageNoPartitions {
            get {
                return ResourceManager.GetString("IntelbrasReturnMessageNoPartitions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: há zonas abertas.
        /// </summary>
        public static string IntelbrasReturnMessageOpenZones {
            get {
                return ResourceManager.GetString("IntelbrasReturnMessageOpenZones", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: partição não ativa.
        /// </summary>
        public static string IntelbrasReturnMessagePartitionNotActive {
            get {
                return ResourceManager.GetString("IntelbrasReturnMessagePartitionNotActive", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: pacote incorreto.
        /// </summary>
        public static string IntelbrasReturnMessageWrongPackage {
            get {
                return ResourceManager.GetString("IntelbrasReturnMessageWrongPackage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: senha incorreta.
        /// </summary>
        public static string IntelbrasReturnMessageWrongPassword {
            get {
                return ResourceManager.GetString("IntelbrasReturnMessageWrongPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: zonas abertas lidas.
        /// </summary>
        public static string IntelbrasReturnOpenZones {
            get {
                return ResourceManager.GetString("IntelbrasReturnOpenZones", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: estado das PGMs lido.
        /// </summary>
        public static string IntelbrasReturnPGMStatus {
            get {
                return ResourceManager.GetString("IntelbrasReturnPGMStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intelbras: zonas disparadas lidas.
        /// </summary>
        public static string IntelbrasReturnZonesTriggered {
            get {
                return ResourceManager.GetString("IntelbrasReturnZonesTriggered", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: comando inválido.
        /// </summary>
        public static string JFLReturnComandoInvalido {
            get {
                return ResourceManager.GetString("JFLReturnComandoInvalido", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: falha de checksum.
        /// </summary>
        public static string JFLReturnFalhaCheckSum {
            get {
                return ResourceManager.GetString("JFLReturnFalhaCheckSum", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: função inexistente.
        /// </summary>
        public static string JFLReturnFuncInexiste {
            get {
                return ResourceManager.GetString("JFLReturnFuncInexiste", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: modelo da central lido.
        /// </summary>
        public static string JFLReturnLeituraModeloOK {
            get {
                return ResourceManager.GetString("JFLReturnLeituraModeloOK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: comando aceito.
        /// </summary>
        public static string JFLReturnMessageACK {
            get {
                return ResourceManager.GetString("JFLReturnMessageACK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: função não programada.
        /// </summary>
        public static string JFLReturnNaoProgramada {
            get {
                return ResourceManager.GetString("JFLReturnNaoProgramada", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: pacote inválido.
        /// </summary>
        public static string JFLReturnPacoteInvalido {
            get {
                return ResourceManager.GetString("JFLReturnPacoteInvalido", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: partições lidas.
        /// </summary>
        public static string JFLReturnPartitionGet {
            get {
                return ResourceManager.GetString("JFLReturnPartitionGet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: PGMs lidas.
        /// </summary>
        public static string JFLReturnPgmGet {
            get {
                return ResourceManager.GetString("JFLReturnPgmGet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: sem permissão.
        /// </summary>
        public static string JFLReturnSemPermissao {
            get {
                return ResourceManager.GetString("JFLReturnSemPermissao", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: senha incorreta 5 vezes.
        /// </summary>
        public static string JFLReturnSenha5x {
            get {
                return ResourceManager.GetString("JFLReturnSenha5x", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: senha inválida.
        /// </summary>
        public static string JFLReturnSenhaInvalida {
            get {
                return ResourceManager.GetString("JFLReturnSenhaInvalida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: zonas abertas lidas.
        /// </summary>
        public static string JFLReturnZonasAbertasGet {
            get {
                return ResourceManager.GetString("JFLReturnZonasAbertasGet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to JFL: zonas lidas.
        /// </summary>
        public static string JFLReturnZonasGet {
            get {
                return ResourceManager.GetString("JFLReturnZonasGet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Conta.
        /// </summary>
        public static string LabelAccount {
            get {
                return ResourceManager.GetString("LabelAccount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Atualizado.
        /// </summary>
        public static string LabelFirmwareStatusOK {
            get {
                return ResourceManager.GetString("LabelFirmwareStatusOK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recebendo.
        /// </summary>
        public static string LabelFirmwareStatusReceiving {
            get {
                return ResourceManager.GetString("LabelFirmwareStatusReceiving", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enviando.
        /// </summary>
        public static string LabelFirmwareStatusSending {
            get {
                return ResourceManager.GetString("LabelFirmwareStatusSending", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Desconhecido.
        /// </summary>
        public static string LabelFirmwareStatusUnknow {
            get {
                return ResourceManager.GetString("LabelFirmwareStatusUnknow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Atualização disponível.
        /// </summary>
        public static string LabelFirmwareStatusUpdate {
            get {
                return ResourceManager.GetString("LabelFirmwareStatusUpdate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rádio adicionado automaticamente.
        /// </summary>
        public static string LabelRadioNameAddedAutomatically {
            get {
                return ResourceManager.GetString("LabelRadioNameAddedAutomatically", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Último comando bem sucedido.
        /// </summary>
        public static string LorrevioReturnMessageACK {
            get {
                return ResourceManager.GetString("LorrevioReturnMessageACK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Erro de CRC na resposta da central.
        /// </summary>
        public static string LorrevioReturnMessageCrcError {
            get {
                return ResourceManager.GetString("LorrevioReturnMessageCrcError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Falha indefinida na partição.
        /// </summary>
        public static string LorrevioReturnParticaoFalhaIndefinida {
            get {
                return ResourceManager.GetString("LorrevioReturnParticaoFalhaIndefinida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Estado das partições lido.
        /// </summary>
        public static string LorrevioReturnParticaoGetAll {
            get {
                return ResourceManager.GetString("LorrevioReturnParticaoGetAll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição inválida.
        /// </summary>
        public static string LorrevioReturnParticaoInvalida {
            get {
                return ResourceManager.GetString("LorrevioReturnParticaoInvalida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição já armada.
        /// </summary>
        public static string LorrevioReturnParticaoJaArmada {
            get {
                return ResourceManager.GetString("LorrevioReturnParticaoJaArmada", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição já desarmada.
        /// </summary>
        public static string LorrevioReturnParticaoJaDesarmada {
            get {
                return ResourceManager.GetString("LorrevioReturnParticaoJaDesarmada", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sem permissão para a partição.
        /// </summary>
        public static string LorrevioReturnParticaoSemPermissao {
            get {
                return ResourceManager.GetString("LorrevioReturnParticaoSemPermissao", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Senha inválida para a partição.
        /// </summary>
        public static string LorrevioReturnParticaoSenhaInvalida {
            get {
                return ResourceManager.GetString("LorrevioReturnParticaoSenhaInvalida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partição com zona aberta.
        /// </summary>
        public static string LorrevioReturnParticaoZonaAberta {
            get {
                return ResourceManager.GetString("LorrevioReturnParticaoZonaAberta", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Falha indefinida na PGM.
        /// </summary>
        public static string LorrevioReturnPgmFalhaIndefinida {
            get {
                return ResourceManager.GetString("LorrevioReturnPgmFalhaIndefinida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to PGM inválida.
        /// </summary>
        public static string LorrevioReturnPgmInvalida {
            get {
                return ResourceManager.GetString("LorrevioReturnPgmInvalida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sem permissão para a PGM.
        /// </summary>
        public static string LorrevioReturnPgmSemPermissao {
            get {
                return ResourceManager.GetString("LorrevioReturnPgmSemPermissao", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Senha inválida para a PGM.
        /// </summary>
        public static string LorrevioReturnPgmSenhaInvalida {
            get {
                return ResourceManager.GetString("LorrevioReturnPgmSenhaInvalida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Estado das PGMs lido.
        /// </summary>
        public static string LorrevioReturnPGMStatus {
            get {
                return ResourceManager.GetString("LorrevioReturnPGMStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Falha indefinida na zona.
        /// </summary>
        public static string LorrevioReturnZonaFalhaIndefinida {
            get {
                return ResourceManager.GetString("LorrevioReturnZonaFalhaIndefinida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zona inválida.
        /// </summary>
        public static string LorrevioReturnZonaInvalida {
            get {
                return ResourceManager.GetString("LorrevioReturnZonaInvalida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sem permissão para a zona.
        /// </summary>
        public static string LorrevioReturnZonaSemPermissao {
            get {
                return ResourceManager.GetString("LorrevioReturnZonaSemPermissao", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Senha inválida para a zona.
        /// </summary>
        public static string LorrevioReturnZonaSenhaInvalida {
            get {
                return ResourceManager.GetString("LorrevioReturnZonaSenhaInvalida", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Estado das zonas lido.
        /// </summary>
        public static string LorrevioReturnZonasGet {
            get {
                return ResourceManager.GetString("LorrevioReturnZonasGet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paradox: falha de checksum.
        /// </summary>
        public static string ParadoxReturnFalhaCheckSum {
            get {
                return ResourceManager.GetString("ParadoxReturnFalhaCheckSum", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paradox: falha no login.
        /// </summary>
        public static string ParadoxReturnFalhaLogin {
            get {
                return ResourceManager.GetString("ParadoxReturnFalhaLogin", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paradox: login efetuado.
        /// </summary>
        public static string ParadoxReturnLoginOK {
            get {
                return ResourceManager.GetString("ParadoxReturnLoginOK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paradox: comando aceito.
        /// </summary>
        public static string ParadoxReturnMessageACK {
            get {
                return ResourceManager.GetString("ParadoxReturnMessageACK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paradox: partições lidas.
        /// </summary>
        public static string ParadoxReturnPartitionGet {
            get {
                return ResourceManager.GetString("ParadoxReturnPartitionGet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paradox: zonas lidas.
        /// </summary>
        public static string ParadoxReturnZonasGet {
            get {
                return ResourceManager.GetString("ParadoxReturnZonasGet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Entrada.
        /// </summary>
        public static string PGMInput {
            get {
                return ResourceManager.GetString("PGMInput", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Relé.
        /// </summary>
        public static string PGMRelay {
            get {
                return ResourceManager.GetString("PGMRelay", resourceCulture);
            }
        }
    }
}
