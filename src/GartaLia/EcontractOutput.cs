namespace GartaLia
{
    /// <summary>
    /// Default value of ClientOutput.data. Nothing reads a member of it yet.
    /// </summary>
    public class EcontractOutput
    {
    }
}
