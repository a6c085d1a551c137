using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A graphic, such as the points scored, that floats upwards and removes itself after a short time.
/// </summary>
public class FloatingGraphic : MonoBehaviour
{
	[SerializeField]
	private float lifetime = 1f;
	[SerializeField]
	private float floatSpeed = 0.5f;

	/// <summary>Raised when the graphic removes itself.</summary>
	public UnityEvent OnDestroyEvent { get; } = new UnityEvent();

	private void Update()
	{
		transform.position += Vector3.up * floatSpeed * Time.deltaTime;
		lifetime -= Time.deltaTime;

		if (lifetime <= 0)
		{
			OnDestroyEvent.Invoke();
			Destroy(gameObject);
		}
	}
}
