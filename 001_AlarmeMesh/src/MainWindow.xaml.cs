using System;
using System.Collections.Generic;
using System.Windows;

using Common;
using Common.Mesh;
using Common.CommunicationEng;

namespace AlarmeMesh
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private Vars
        public const string configFile = "";
        private List<object> statusBar;
        private SystemConfigSection systemSettings; //configurações do programa
        private MeshNetwork mesh; //dados da rede mesh
        private CommunicationEngine com; //dados da comunicação
        private String cultureOverrideConfig;
        private const int TABLEUPDATEINTERVAL = 5; //tempo entre atualizações das tabela de radio sem comunicação

        public ViewBat vbat;
        public ViewLine vline;
        public ViewTemp vtemp;

        private int? _lastRightClicked = null; //ultimo ponto do mapa clicado com o botão direito (id)
        private System.Windows.Controls.Image _lastRightClickedImage = null; // saved image

        private bool pendingTraceRoute; //pedido para alterar o comando de eventos do radio para traceroute
        private bool pendingRSSIRoute; //pedido para alterar o comando de eventos do radio para rssiroute

        public bool showingTraceRoute;
        public bool showingRSSIRoute;

        private bool ChangingRadioPosition = false; // form to help change radio positions in the map
        private BaseRadio RadioChangingPosition = null;

        private bool CheckingCompatibleFirmware = false;
        private Radio RadioSendingFirmware = null;
        private Radio RadioReceivingFirmware = null;
        private bool smallMesh = false;

        private int ContextMenuItemNumber;

        public int contVerifyVersionTimeout = 0;

        private int? _lastHover = null;

        #region CRC Defs
        const int CRC_POLY = 0xA001;
        #endregion
        #endregion
    }
}
