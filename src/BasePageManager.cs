using System.Collections.Generic;
using UnityEngine;

namespace QUAROBEX
{
	/// <summary>
	/// Base of the scene managers. sharedData is static, so what one scene puts in it is there for
	/// the next one.
	/// </summary>
	public class BasePageManager : MonoBehaviour
	{
		public static Dictionary<string, object> sharedData = new Dictionary<string, object>();
	}
}
