using UnityEngine;

namespace Assets.Scripts.BezierLines
{
    /// <summary>
    /// A platform (an elevator) that, once IsActive, travels through its points in order at Speed
    /// and stops at the last one.
    /// </summary>
    public class SplineWalker : MonoBehaviour
    {
        public Vector3[] Points;

        public float Speed = 2f;

        public bool IsActive;

        private int _nextPoint;

        private void Update()
        {
            if (!IsActive || _nextPoint >= Points.Length)
            {
                return;
            }
            transform.position = Vector3.MoveTowards(transform.position, Points[_nextPoint], Speed * Time.deltaTime);
            if (transform.position == Points[_nextPoint])
            {
                _nextPoint++;
            }
        }
    }
}
