// Stand-in for FontAwesome.WPF's FontAwesomeIcon enum: the icons the callers name.
namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        VolumeOff,
        VolumeUp
    }
}
