namespace misatix.Enums
{
    /// <summary>
    /// The programmes a student can hold; the Home picker and lookup name them this way.
    /// </summary>
    public enum ProgramType
    {
        Qalame,
        Project,
        ContinueEducation,
        GoodWorkmanship_Course,
        GoodWorkmanship_Diploma
    }
}
