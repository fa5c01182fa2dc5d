namespace TabTale.Zenmenia
{
    /// <summary>
    /// How the player came into a scene, for the scene entry events.
    /// </summary>
    public enum EnteySceneClickType
    {
        From_Other,
        From_Phone_Click,
        From_Thought_Bubble_Click,
        From_Invite_Click,
        From_Activity_Select_Click,
        From_Done_Click
    }
}
