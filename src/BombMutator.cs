using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

namespace MutatorNamespace
{
    /// <summary>
    /// Mutator whose power-up clears counters in a plus shape around a chosen cell; it also spawns
    /// bomb counters onto free cells.
    /// </summary>
    public class BombMutator : Mutator, IInteractiveMutator
    {
        /* ---------- IMPLEMENT FROM THE INTERFACE ---------- */
        // Variables
        private const InteractiveTypes interactiveType = InteractiveTypes.BombMutator;
        /// <summary>
        /// Fixed to BombMutator; the interface demands a setter, but assignments are ignored.
        /// </summary>
        public InteractiveTypes InteractiveType
        {
            get
            {
                return interactiveType;
            }
            set
            {
                // Nada! But required...
            }
        }
        /// <summary>
        /// Always 1, and ResetMutator uses it to take this power-up off both players.
        /// </summary>
        public int PowerUpIndex { get { return 1; } set { } } // Nada, but required...
        public int PreviousPlayerToGetPowerUp { get; set; } = -1;
        /// <summary>
        /// The Range attribute only clamps the value in the Inspector; SpawnChance cannot change it
        /// at runtime.
        /// </summary>
        [SerializeField, Range(0, 100)] 
        private int spawnChance = 5;
        public int SpawnChance
        {
            get
            {
                return spawnChance;
            }
            set
            {
                // Nada, but required...
            }
        }

        [SerializeField]
        private GameObject bombCounterPrefab = null;

        [SerializeField]
        private Image crossesBombImage = null;
        public Image CrossesPowerUpIcon
        {
            get
            {
                return crossesBombImage;
            }
            set
            {
                // Nada! But required...
            }
        }
        [SerializeField]
        private Image circlesBombImage = null;
        public Image CirclesPowerUpIcon
        {
            get
            {
                return circlesBombImage;
            }
            set
            {
                // Nada! But required...
            }
        }

        [SerializeField]
        [Tooltip("The sound to play when the mutator's power-up is used.")]
        private AudioClip onUseSound = null;
        public AudioClip OnUseSound { get { return onUseSound; } set { } }

        [SerializeField]
        [Tooltip("The particle effect to spawn when the mutator is used.")]
        private GameObject onUseParticleEffect = null;
        public GameObject OnUseParticleEffect { get { return onUseParticleEffect; } set { } }

        /* ---------- BOMB MUTATOR SPECIFIC ---------- */
        /* ---------- VARIABLES ---------- */

        /* ---------- METHODS ---------- */
        // Overrides
        public override void ResetMutator()
        {
            // Joining clients leave power-ups and counters alone; only the other side clears them.
            if (MatchmakingSystem.IsJoiningClient)
            {
                return;
            }

            gameManager.Cross.RemovePowerUp(PowerUpIndex);
            gameManager.Circle.RemovePowerUp(PowerUpIndex);
            ClearCounters();
        }
        public bool IsPlacementValid(Cell pressedTile)
        {
            return true;
        }
        /// <summary>
        /// Clears the player's identity flag before the enabled check, so no identity counter is
        /// placed even when this returns false. The index must be valid for gameManager.Cells.
        /// </summary>
        public bool Use(int pressedTile, ref bool placePlayerIdentityCounter)
        {
            // Prevent the player's identity from being placed on the tile that was pressed.
            placePlayerIdentityCounter = false;

            if (IsEnabled && IsPlacementValid(gameManager.Cells[pressedTile]))
            {
                // Counters are destroyed here only; joining clients get just the PowerUpUsed step
                // through the RPC below.
                DestroyCounters(pressedTile);
                ((IInteractiveMutator)this).PowerUpUsed(pressedTile);
                PowerUpUsedJoiningClientRpc(pressedTile);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Netcode requires the ClientRpc suffix. The host also runs client RPCs, so the
        /// IsJoiningClient check stops it calling PowerUpUsed a second time.
        /// </summary>
        [ClientRpc]
        public void PowerUpUsedJoiningClientRpc(int pressedTile)
        {
            if (MatchmakingSystem.IsJoiningClient)
            {
                ((IInteractiveMutator)this).PowerUpUsed(pressedTile);
            }
        }

        public void ToggleTiles()
        {
            // Online games highlight for the local player; local games highlight for whoever's
            // turn it is.
            Player player = MatchmakingSystem.IsOnline ? gameManager.ChosenPlayer : gameManager.WhoseTurnIsIt;
            // Make sure to only highlight valid placement spaces if the mutator is selected.
            if (!player.CanBomb || (player.SelectedPowerUp != null && player.SelectedPowerUp.InteractiveType != InteractiveTypes.BombMutator))
            {
                return;
            }

            // Toggle the highlighting state of all possible placement spaces.
            foreach (Cell cell in gameManager.Cells)
            {
                // Every cell is highlighted because IsPlacementValid accepts any cell.
                cell.ToggleTile(true, Color.white);
            }
        }
        public override void GenerateCounters()
        {
            if (!IsEnabled || MatchmakingSystem.IsJoiningClient)
            {
                return;
            }

            // Call base method.
            base.GenerateCounters();

            // Random.Range with ints excludes the maximum, so the index is 0 to Length - 1. At
            // least one cell must have no counter, because the retry loop only ends when it draws
            // a free cell.
            int tileIndex = UnityEngine.Random.Range(0, gameManager.Cells.Length);
            for (; gameManager.Cells[tileIndex].Counter; tileIndex = UnityEngine.Random.Range(0, gameManager.Cells.Length))
            {
                // Repeatedly generate new values if the spawn index already has a counter on it.
            }

            // If the above statement was false, then the tile is free to spawn a counter on.
            BombCounter counter = Instantiate(bombCounterPrefab, gameManager.Cells[tileIndex].transform.position + Vector3.back,
                Quaternion.identity).GetComponent<BombCounter>();

            // Spawn the counter onto the board.
            if (MatchmakingSystem.IsHostClient)
            {
                // Only the host spawns the network object; true makes it be destroyed with the
                // scene.
                counter.GetComponent<NetworkObject>().Spawn(true);
            }
            counter.AssignToTile(tileIndex);
        }

        /// <summary>
        /// Both power-up icons start tinted black.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // CROSS
            crossesBombImage.color = Color.black;
            // CIRCLE
            circlesBombImage.color = Color.black;
        }
        /// <summary>
        /// gameManager is only set here, so ResetMutator, Use and GenerateCounters need Start to
        /// have run first.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // Get the external references
            gameManager = GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameManager>();
        }
        protected override void Update()
        {
            base.Update();
        }

        protected override bool Enable()
        {
            if (!base.Enable())
            {
                return false;
            }

            // Anything that needs to execute when this mutator is enabled should execute here.
            return true;
        }
        protected override bool Disable()
        {
            if (!base.Disable())
            {
                return false;
            }

            // Power-ups and counters are only removed when the base class actually disabled the
            // mutator.
            IInteractiveMutator.RemovePowerUpFromPlayers(this, mutatorButton);
            ClearCounters();
            return true;
        }
        protected override void ToggleActiveState()
        {
            base.ToggleActiveState();
            // The icons are visible only while the mutator is enabled.
            CrossesPowerUpIcon.gameObject.SetActive(isEnabled);
            CirclesPowerUpIcon.gameObject.SetActive(isEnabled);
        }

        /* ---------- UTILITY ---------- */
        /// <summary>
        /// Destroys the counters on the central selected tile and on the tiles directly above, left of, below and right of it.
        /// </summary>
        /// <param name="centralTileIndex">The tile index around which to destroy counters.</param>
        private void DestroyCounters(int centralTileIndex)
        {
            // The list holds the centre and its four neighbours. A neighbour cell is null past the
            // board edge, so a corner press clears at most three counters.
            List<Cell> destroyCounterTiles = new List<Cell>
            {
                gameManager.Cells[centralTileIndex],
                gameManager.Cells[centralTileIndex].Up.cell,
                gameManager.Cells[centralTileIndex].Left.cell,
                gameManager.Cells[centralTileIndex].Down.cell,
                gameManager.Cells[centralTileIndex].Right.cell
            };

            foreach (Cell cell in destroyCounterTiles)
            {
                // Check the game object even exists.
                if (!cell || !cell.Counter)
                {
                    continue;
                }
                Destroy(cell.Counter.gameObject);
            }
        }
    }
}
