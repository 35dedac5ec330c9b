/*
 * Enumerates partition states as int codes: 0 to 13 are the base states, the alias block reuses
 * those numbers, and 14 to 35 extend them.
 */
namespace Common.Mesh
{
    public enum PartitionStatus : int
    {
        /// <summary>
        /// NotReaded and None both equal 0, the value a new Status field holds.
        /// </summary>
        NotReaded = 0,
        None = 0,
        On = 1,
        Off = 2,
        OnStay = 3,
        OnSleep = 4,
        OnWaitExit = 5,

        OnTriggered = 6,
        OffTriggered = 7,
        OnStayTriggered = 8,
        OnSleepTriggered = 9,
        OnWaitExitTriggered = 10,

        LedNotRead = 11,
        LedOn = 12,
        LedOff = 13,

        // The client's names (its panel views): the numbers above where they name the same state.
        NotRead = NotReaded,
        /// <summary>
        /// Because aliases share values, Armed == On is true, and ToString on such a value may
        /// print any name that shares it.
        /// </summary>
        Armed = On,
        TimerExit = OnWaitExit,
        Triggered = OnTriggered,
        Desarmada = Off,
        ArmadaTotal = On,
        ArmadaPerimetral = OnStay,
        Tempo = OnWaitExit,
        Disparada = OnTriggered,
        SetOff = Off,
        SetTotal = On,
        // States only the client's views name.
        Bypass = 14,
        NoDelayExit = 15,
        TimerEntry = 16,
        NoDelayEntry = 17,
        InvalidPassword = 18,
        Alarm = 19,
        Void = 20,
        ArmadaPorSenha = 21,
        ModoPanico = 22,
        SabotagemSirene = 23,
        Fogo = 24,
        TempoEntradaBuzzer = 25,
        InicioSaidaAutoSP = 26,
        SetIn = 27,
        SetOut = 28,
        SetHome = 29,
        SetTotalOut = 30,
        SetNight = 31,
        SetPerimeter = 32,
        SetPartial = 33,
        AlarmMemory = 34,
        AlarmHappened = 35
    }
}
