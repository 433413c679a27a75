using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// A box of souls: the souls it holds count toward the level's total.
    /// </summary>
    public class CoinBox : MonoBehaviour
    {
        public int CoinsCount;
    }
}
