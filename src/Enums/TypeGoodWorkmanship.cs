namespace misatix.Enums
{
    /// <summary>
    /// A Course holds its own marks; a Diploma holds sub-courses of type Course that point to it.
    /// </summary>
    public enum TypeGoodWorkmanship
    {
        Course,
        Diploma
    }
}
