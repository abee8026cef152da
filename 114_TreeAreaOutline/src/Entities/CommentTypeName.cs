namespace TreeAreaOutline.Entities
{
    /// <summary>
    /// What a planting region's comment shows: nothing, its assembly's name, its assembly's content
    /// parameter, or a custom text; Empty (when editing) keeps what each region stored.
    /// </summary>
    public enum CommentTypeName
    {
        None,
        AssemblyName,
        AssemblyContentParameter,
        CustomText,
        Empty
    }
}
