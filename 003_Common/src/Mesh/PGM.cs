/*
 * Maps a PGM output's Status to a WPF brush and a localized hint: not read is gray, on is green,
 * and anything else is dark orange.
 */
using Common.Properties;

namespace Common.Mesh
{
    public class PGM
    {
        public PGMStatus Status;

        public System.Windows.Media.Brush ColorStatus
        {
            get
            {
                // Off and any unlisted value both give dark orange and the off hint.
                return Status == PGMStatus.NotRead ? System.Windows.Media.Brushes.Gray : Status == PGMStatus.On ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.DarkOrange;
            }
        }

        public string HintStatus
        {
            get
            {
                return Status == PGMStatus.NotRead ? Resources.HintNotReaded : Status == PGMStatus.On ? Resources.HintPGMOn : Resources.HintPGMOff;
            }
        }
    }
}
