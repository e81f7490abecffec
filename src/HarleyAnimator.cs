/*
 * Plays the Animator state Lv7_standby when PlayStandby is invoked.
 */
using UnityEngine;

namespace QUAROBEX
{
public class HarleyAnimator : MonoBehaviour
{
	private void PlayStandby()
	{
		transform.GetComponent<Animator>().Play("Lv7_standby");
	}

}
}
