using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	/// <summary>
	/// moves the camera about its place by up to power for duration seconds, then puts it back
	/// </summary>
	/// <param name="power"></param>
	/// <param name="duration"></param>
	public void shakecamera(float power, float duration)
	{
		StartCoroutine(shake(power, duration));
	}

	private IEnumerator shake(float power, float duration)
	{
		Vector3 place = this.transform.position;
		float elapsed = 0f;

		while (elapsed < duration)
		{
			this.transform.position = place + new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0);
			elapsed += Time.deltaTime;
			yield return null;
		}

		this.transform.position = place;
	}
}
