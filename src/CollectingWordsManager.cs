/*
 * Tracks collectible words built from letters: it reports which letters of a word the player owns
 * enough copies of, and it picks a weighted random reward for a word. GetAvailibleLetters rebuilds
 * the shared lettersNeeded and lettersStatus fields on every call and returns that status array
 * itself, so a later call replaces the array an earlier caller received. GetReward reads skin
 * state from DataCenter so that it can pass over skins the player already has open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectingWordsManager : SingletonMonoBehaviour<CollectingWordsManager>
{
    [SerializeField] private Word[] words;

    private Dictionary<Letter, int> lettersNeeded;
    private bool[] lettersStatus;

    public Word[] Words => words;

    public bool IsContainsLetter(Letter letter, Word word)
    {
        bool state = false;

        // Compares each entry with == and keeps scanning after a match. An empty letters array
        // gives false.
        for (int i = 0; i < word.letters.Length; i++) if (letter == word.letters[i]) state = true;

        return state;
    }

    public bool[] GetAvailibleLetters(Word word, out bool wordCollected)
    {
        Letter[] letters = word.letters;

        wordCollected = true;

        // Counts how many copies of each letter the word needs up to and including position i, so
        // a letter that repeats in the word needs that many owned.
        lettersNeeded = new Dictionary<Letter, int>();
        lettersStatus = new bool[letters.Length];

        for (int i = 0; i < letters.Length; i++)
        {
            if (!lettersNeeded.ContainsKey(letters[i]))
            {
                lettersNeeded.Add(letters[i], 1);
            }
            else
            {
                int neededCount = 0;

                lettersNeeded.TryGetValue(letters[i], out neededCount);
                neededCount++;
                lettersNeeded.Remove(letters[i]);
                lettersNeeded.Add(letters[i], neededCount);
            }

            int count = 0;
            lettersNeeded.TryGetValue(letters[i], out count);

            // Example: a word holds letter A twice and the player owns one A. The first A needs 1,
            // and 1 >= 1 gives true. The second A needs 2, and 1 >= 2 gives false, so only the
            // second slot is unavailable and wordCollected becomes false.
            if (letters[i].Count >= count)
            {
                lettersStatus[i] = true;
            }
            else
            {
                lettersStatus[i] = false;
            }

            // wordCollected stays true only while every slot so far is true. An empty word returns
            // true with an empty array.
            wordCollected = wordCollected && lettersStatus[i];
        }

        return lettersStatus;
    }

    public RewardItem GetReward(Word word)
    {
        RewardItem[] rewards = word.rewards;

        RewardItem result = null;

        // The roll lies in the range 0 to 1.0001. The first reward whose running chance total
        // reaches the roll becomes the candidate.
        float rateResult = UnityEngine.Random.Range(0.0f, 1.0001f);

        float rateCounter = 0.0f;

        for (int i = 0; i < rewards.Length; i++)
        {
            rateCounter += rewards[i].chance;

            // Example: chances 0.5, 0.3 and 0.2 with a roll of 0.7. The total 0.5 misses and 0.8
            // hits the second reward.
            if (rateCounter >= rateResult)
            {
                // A skin reward that is already open is passed over, and the loop goes on to the
                // next reward, whose running total also reaches the roll. If none qualifies, the
                // method returns null.
                if (!rewards[i].IsSkin)
                {
                    result = rewards[i];
                    break;
                }
                else if(!DataCenter.Instance.SkinManager.Skins[rewards[i].value].IsOpen)
                {
                    result = rewards[i];
                    break;
                }
            }
        }

        return result;
    }
}
