namespace Assets.Scripts.NPC
{
    /// <summary>
    /// The kind of an NPC: tiny and large enemies (worth 3 and 5 souls) and people, who are not enemies.
    /// </summary>
    public enum NPCtype
    {
        Tiny,
        Large,
        Person
    }
}
