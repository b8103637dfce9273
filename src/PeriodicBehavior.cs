using UnityEngine;

/// <summary>
/// MonoBehaviour whose Unity messages are overridable methods; overrides call the base.
/// </summary>
public class PeriodicBehavior : MonoBehaviour
{
	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	// Editor only.
	private void OnValidate()
	{
		DoOnValidate();
	}

	protected virtual void DoOnValidate()
	{
	}
}
