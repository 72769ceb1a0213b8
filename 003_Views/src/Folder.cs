namespace FilePort.Core.Model
{
    /// <summary>
    /// A folder that a search found.
    /// </summary>
    public sealed class Folder
    {
        public Folder(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; }

        public string Path { get; }
    }
}
