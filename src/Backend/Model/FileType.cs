namespace Backend.Model
{
    /// <summary>
    /// The kind of a file held by a FileModel.
    /// </summary>
    enum FileType
    {
    }
}
