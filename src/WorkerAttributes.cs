/*
 * Holds a worker's personal data. With random set, the constructor picks each enum uniformly and
 * rolls Age. Otherwise every value is left at its default. Both a male and a female first name are
 * rolled whatever the gender. WorkerModel is never set here.
 */
using System;
using UnityEngine;

[Serializable]
public class WorkerAttributes
{
    public GenderType gender;
    public FirstNameMale maleName;
    public FirstNameFeMale femaleName;
    public InterestsType interests;
    public LastName lastName;
    public FavoriteAnimalType favoriteAnimal;

    public int Age;
    public int WorkerModel;

    public WorkerAttributes(bool random)
    {
        if (random)
        {
            gender = RandomEnumValue<GenderType>();
            maleName = RandomEnumValue<FirstNameMale>();
            femaleName = RandomEnumValue<FirstNameFeMale>();
            interests = RandomEnumValue<InterestsType>();
            lastName = RandomEnumValue<LastName>();
            favoriteAnimal = RandomEnumValue<FavoriteAnimalType>();
            // The int overload excludes the upper bound, so Age ranges from 16 to 39.
            Age = UnityEngine.Random.Range(16, 40);
        }
    }

    public static T RandomEnumValue<T>()
    {
        var v = Enum.GetValues(typeof(T));
        // The upper bound is exclusive here too, so the index is always in range for a non-empty
        // enum.
        var value = UnityEngine.Random.Range(0, v.Length);
        return (T)v.GetValue(value);
    }
}
