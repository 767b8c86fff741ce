public enum WoundSize
{
    /// <summary>
    /// Small is 0, the value of an unset WoundSize field.
    /// </summary>
    Small = 0,
    Big
}
