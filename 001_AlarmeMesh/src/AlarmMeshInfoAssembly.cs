/// <summary>The client's version; the server must report the same one (MainWindow.verifyVersionTimer_Tick).</summary>
public class AlarmMeshInfoAssembly
{
    public static string getAlarmMeshVersion()
    {
        return typeof(AlarmMeshInfoAssembly).Assembly.GetName().Version.ToString();
    }
}
