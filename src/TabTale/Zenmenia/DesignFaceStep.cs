namespace TabTale.Zenmenia
{
    /// <summary>
    /// What a face-design choice changes: the shape of the face, eyes, nose or mouth, the skin
    /// colour, or the colour of the scene's other skin-coloured objects.
    /// </summary>
    public enum DesignFaceStep
    {
        Face,
        Eye,
        Nose,
        Mouth,
        Skin,
        SkinOther
    }
}
