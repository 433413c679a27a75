using UnityEngine;

namespace GALROREN.GamePlay
{
    public static class GALRORENGamePlayUtility
    {
        /// <summary>
        /// Fills an empty reference with the scene's object of that type.
        /// </summary>
        public static void GetObject<T>(ref T obj) where T : Object
        {
            if (obj == null)
            {
                obj = Object.FindObjectOfType<T>();
            }
        }
    }
}
