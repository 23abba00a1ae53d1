namespace ComponentEngine
{
    /// <summary>
    /// Asset hook: copies a packed file out to the external resource folder.
    /// </summary>
    public delegate void SetCopyFile(string file);
}
