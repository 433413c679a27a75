/*
 * Marks one platform for the boss and applies platform attacks. While a Player- or
 * GameController-tagged collider is in its trigger, the platform reports its Index to the boss as
 * PlayerCurrentlyOn. TakeAttack deals 1 damage to the player if such a collider touches this
 * platform.
 */
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.NPC;
using UnityEngine;

public class PlatformAdditional : MonoBehaviour
{
    public int Index;
    public DarkWoodBoss Boss;
    public Collider2D Collider;

    public void TakeAttack()
    {
        // Only the first 3 contacts are examined. Slots that GetContacts leaves unfilled stay
        // null, hence the null check below.
        Collider2D[] contacts = new Collider2D[3];
        Collider.GetContacts(contacts);
        foreach (var contact in contacts)
        {
            if (contact!=null)
            {
                if (contact.tag.Equals("Player")||contact.tag.Equals("GameController"))
                {
                    FSMCharacterControl.Instance.ApplyDamage(1);
                    // Returns after the first match, so a single call deals at most 1 damage.
                    return;
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Player") || other.tag.Equals("GameController"))
        {
            Boss.PlayerCurrentlyOn = Index;
        }
    }
    
    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag.Equals("Player") || other.tag.Equals("GameController"))
        {
            Boss.PlayerCurrentlyOn = Index;
        }
    }
}
