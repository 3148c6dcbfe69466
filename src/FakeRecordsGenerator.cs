/*
 * Places the fake records at random heights with a distinct name and flag each. StartGenerator
 * pushes every record onto the stack, refills the name and flag lists from the library, and starts
 * a coroutine that sets up one record per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FakeRecordsGenerator : Singleton<FakeRecordsGenerator>
{
    [Header("Internal References")]
    [Space]
    public FakeRecord[] fakeRecords;

    [Header("External References")]
    [Space]
    public Library library;

    [Header("Attributes")]
    [Space]
    public int minValue = 20;
    public int maxValue = 2500;

    Stack<FakeRecord> fakeRecordsStack = new Stack<FakeRecord>();

    List<string> userNamesList = new List<string>();
    List<Sprite> flagsList = new List<Sprite>();

    WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();

    private void Start()
    {
        StartGenerator();
    }

    public void StartGenerator()
    {
        for (int i = 0; i < fakeRecords.Length; i++)
        {
            fakeRecordsStack.Push(fakeRecords[i]);
        }

        userNamesList.Clear();
        flagsList.Clear();
        for (int i = 0; i < library.userNames.Length; i++)
        {
            userNamesList.Add(library.userNames[i]);
        }

        // The library needs at least as many names and flags as there are records, since each one
        // is removed after use.
        for (int i = 0; i < library.countryFlags.Length; i++)
        {
            flagsList.Add(library.countryFlags[i]);
        }

        GenerateFakeRecords();
    }

    public void GenerateFakeRecords()
    {
        StartCoroutine(GenerateFakeRecordsCoroutine());
    }

    IEnumerator GenerateFakeRecordsCoroutine()
    {
        while (fakeRecordsStack.Count > 0)
        {
            FakeRecord fakeRecord = fakeRecordsStack.Pop();

            string userName = userNamesList[Random.Range(0, userNamesList.Count)];
            userNamesList.Remove(userName);

            Sprite flagSprite = flagsList[Random.Range(0, flagsList.Count)];
            flagsList.Remove(flagSprite);

            // The int overload includes minValue and excludes maxValue, so the defaults give 20 to
            // 2499.
            int height = Random.Range(minValue, maxValue);

            fakeRecord.SetupFakeRecord(flagSprite, userName, height);
            yield return WaitForEndOfFrame;
        }
    }

    public void ResetFakeRecords()
    {
        for (int i = 0; i < fakeRecords.Length; i++)
        {
            fakeRecords[i].ResetFakeRecord();
        }
    }
}
