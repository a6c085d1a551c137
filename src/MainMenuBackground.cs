/*
 * Drops decorative counter sprites from just above the top of the screen at random horizontal
 * positions: player sprites every 0.3 seconds and power-up sprites every second. Both spawn loops
 * share one pool of 120 counters and one index. New counters are instantiated until the last slot
 * is filled, after which the slots are revisited in order through MoveCounter, which repositions
 * only counters no longer on screen.
 */
using UnityEngine;

public class MainMenuBackground : MonoBehaviour
{
    [SerializeField] GameObject backgroundCounter = null;
    BackgroundCounter[] backgroundCounters = new BackgroundCounter[120];
    int backgroundCounterIndex = 0;
    [SerializeField] Sprite[] playerCounterSprites = null;
    float playerCounterSpawnTimer = 0;
    const float maximumPlayerCounterSpawnTime = 0.3f;
    [SerializeField] Sprite[] powerUpCounterSprites = null;
    float powerUpCounterSpawnTimer = 0;
    const float maximumPowerUpCounterSpawnTime = 1;

    private void Update()
    {
        SpawnCounterLoop(playerCounterSprites, ref playerCounterSpawnTimer, maximumPlayerCounterSpawnTime);
        SpawnCounterLoop(powerUpCounterSprites, ref powerUpCounterSpawnTimer, maximumPowerUpCounterSpawnTime);
    }

    /// <summary>
    /// Each call ticks its own timer; when the timer reaches zero or less, it resets and one
    /// counter is placed, so a single frame can add a counter from each group.
    /// </summary>
    void SpawnCounterLoop(Sprite[] countersToSpawn, ref float spawnTimer, float maximumSpawnTime)
    {
        //Update the spawn timer independently.
        if (spawnTimer > 0) { spawnTimer -= Time.deltaTime; }
        else
        {
            spawnTimer = maximumSpawnTime;

            // The prefab's sprite width serves as the margin: x stays at least one width from each
            // side and y sits one width above the top edge. On a 1920-pixel-wide screen with
            // 100-pixel sprites, x falls between 100 and 1820.
            float counterDiameter = backgroundCounter.GetComponent<UnityEngine.UI.Image>().sprite.textureRect.width;
            int spriteIndex = Random.Range(0, countersToSpawn.Length);//Choose a random element within a spawning group.

            //Set the spawn position.
            float randomXPosition = Random.Range(counterDiameter, Screen.width - counterDiameter);//The screen's width is based on the canvas settings.
            float yPosition = Screen.height + counterDiameter;//The screen's height is based on the canvas settings.
            Vector2 spawnPosition = new Vector2(randomXPosition, yPosition);

            //Check if we can start re-using the colliders.
            if (backgroundCounters[backgroundCounters.Length - 1])
            {
                // Once the last slot holds a counter the pool is full, and existing counters are
                // recycled instead of new ones being created.
                MoveCounter(spawnPosition);

                //Assign the new sprite.
                backgroundCounters[backgroundCounterIndex].GetComponent<UnityEngine.UI.Image>().sprite = countersToSpawn[spriteIndex];
                backgroundCounterIndex += 1;
            }
            else//Otherwise, create new colliders.
            {
                SpawnCounter(spawnPosition);

                //Assign the new sprite.
                backgroundCounters[backgroundCounterIndex].GetComponent<UnityEngine.UI.Image>().sprite = countersToSpawn[spriteIndex];
                backgroundCounterIndex += 1;
            }
        }
    }

    void SpawnCounter(Vector2 spawnPosition)
    {
        BackgroundCounter counter = Instantiate(backgroundCounter, spawnPosition, Quaternion.identity, transform).GetComponent<BackgroundCounter>();
        backgroundCounters[backgroundCounterIndex] = counter;
    }

    void MoveCounter(Vector2 spawnPosition)
    {
        // Wraps the shared index back to 0 after slot 119.
        if (backgroundCounterIndex >= backgroundCounters.Length) { backgroundCounterIndex = 0; }
        if (backgroundCounters[backgroundCounterIndex].IsOnScreen == true) { return; }

        backgroundCounters[backgroundCounterIndex].MoveOnScreen(spawnPosition);
    }
}
