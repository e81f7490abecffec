/*
 * Scrolls a background by offsetting its local position along Y and Z, wrapping every tileSizeZ
 * units; it stays still until SetEnd(false) is called, since isEnd starts true.
 */
using UnityEngine;

namespace QUAROBEX
{
    public class BGScroller : MonoBehaviour
    {
        public float scrollSpeed;
        public float tileSizeZ;
        private Vector3 startPosition;
        private bool isEnd = true;

        void Start()
        {
            startPosition = transform.localPosition;
        }

        void Update()
        {
            if (isEnd)
            {
                return;
            }

            // Mathf.Repeat wraps the offset into [0, tileSizeZ): at time 5, speed 2 and tile size
            // 4 it gives 2.
            float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeZ);

            transform.localPosition = startPosition + new Vector3(0, newPosition, newPosition);


        }

        public void SetEnd(bool value){
            isEnd = value;
        }
    }
}
