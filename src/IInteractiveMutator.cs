using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MutatorNamespace
{
    /// <summary>
    /// A mutator whose power-up a player collects from the board and then uses on a tile.
    /// </summary>
    public interface IInteractiveMutator
    {
        /// <summary>Raised when a power-up is used; Solutions waits until each is resolved.</summary>
        static UnityEvent PowerUpUsedEvent { get; } = new UnityEvent();
        /// <summary>Raised when what a used power-up set off has finished.</summary>
        static UnityEvent PowerUpResolvedEvent { get; } = new UnityEvent();

        Mutator.InteractiveTypes InteractiveType { get; set; }
        int PowerUpIndex { get; set; }
        int PreviousPlayerToGetPowerUp { get; set; }
        int SpawnChance { get; set; }
        Image CrossesPowerUpIcon { get; set; }
        Image CirclesPowerUpIcon { get; set; }
        AudioClip OnUseSound { get; set; }
        GameObject OnUseParticleEffect { get; set; }

        bool IsPlacementValid(Cell pressedTile);
        /// <summary>
        /// Uses the power-up on the pressed tile.
        /// </summary>
        /// <param name="pressedTile">The index of the pressed tile.</param>
        /// <param name="placePlayerIdentityCounter">Set to whether the player's counter still goes on the tile.</param>
        /// <returns>False if the power-up can't be used there.</returns>
        bool Use(int pressedTile, ref bool placePlayerIdentityCounter);

        /// <summary>
        /// Plays the power-up's sound and effect at the tile and takes the power-up from the player who used it.
        /// </summary>
        /// <param name="pressedTile">The index of the tile it was used on.</param>
        async void PowerUpUsed(int pressedTile)
        {
            PowerUpUsedEvent.Invoke();
            GameManager gameManager = GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameManager>();
            Vector3 position = gameManager.Cells[pressedTile].transform.position + Vector3.back;
            AudioSource.PlayClipAtPoint(OnUseSound, position, OptionsMenu.SFXVolume);
            Object.Instantiate(OnUseParticleEffect, position, Quaternion.identity);
            gameManager.WhoseTurnIsIt.RemovePowerUp(PowerUpIndex);

            // Counters that the power-up set moving are part of it.
            while (Counter.AreAnyCountersMoving)
            {
                await Task.Yield();
            }
            PowerUpResolvedEvent.Invoke();
        }

        /// <summary>
        /// Takes the mutator's power-up from both players.
        /// </summary>
        static void RemovePowerUpFromPlayers(IInteractiveMutator mutator, Button mutatorButton)
        {
            GameManager gameManager = GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameManager>();
            gameManager.Cross.RemovePowerUp(mutator.PowerUpIndex);
            gameManager.Circle.RemovePowerUp(mutator.PowerUpIndex);
        }
    }
}
