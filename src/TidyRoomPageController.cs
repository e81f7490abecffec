/*
 * An empty MonoBehaviour whose Start and Update have no bodies.
 */
using UnityEngine;

namespace QUAROBEX
{
	public class TidyRoomPageController : MonoBehaviour {

		void Start () {
		
		}
		
		void Update () {
		
		}
	}
}
