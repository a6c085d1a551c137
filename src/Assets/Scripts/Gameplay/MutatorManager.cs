/*
 * Holds the three serialized mutators and exposes each as an IInteractiveMutator, one property per
 * power-up, so callers need no concrete mutator type.
 */
using MutatorNamespace;
using UnityEngine;

public class MutatorManager : MonoBehaviour
{
	[SerializeField]
	private BridgeGapMutator bridgeGapMutator = null;
	[SerializeField]
	private BombMutator bombMutator = null;
	[SerializeField]
	private FlingMutator flingMutator = null;

	public IInteractiveMutator BridgeGapPowerUp { get { return bridgeGapMutator; } }
	public IInteractiveMutator BombPowerUp { get { return bombMutator; } }
	public IInteractiveMutator FlingPowerUp { get { return flingMutator; } }
}
