/*
 * Forwards each trigger entry on this object to the assigned DarkWoodLittleSpiderOnBoss's
 * OnCollider.
 */
using Assets.Scripts.DarkWoodBossFight;
using UnityEngine;

public class DarkWoodLittleSpiderOnBossCollider : MonoBehaviour
{
    public DarkWoodLittleSpiderOnBoss DarkWoodLittleSpiderOnBoss;
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        DarkWoodLittleSpiderOnBoss.OnCollider(other);
    }
}
