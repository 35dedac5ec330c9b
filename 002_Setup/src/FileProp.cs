namespace Setup
{
    /// <summary>
    /// One name/value row of the file properties grids (version details of the selected executable).
    /// </summary>
    public class FileProp
    {
        public FileProp(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}
