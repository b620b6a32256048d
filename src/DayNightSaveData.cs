/*
 * Serializable snapshot of the day-night calendar and clock, with a parameterless constructor and
 * one that sets all five values.
 */
using System;
using UnityEngine;

[Serializable]
public class DayNightSaveData
{
    public int Year { get; set; }
    public int Day { get; set; }
    public float TimeOfDay { get; set; }
    
    public bool DayCounted { get; set; }
    public bool FirstDay { get; set; }

	public DayNightSaveData()
	{

	}

	public DayNightSaveData(int year, int day, float timeOfDay, bool dayCounted, bool firstDay)
	{
		Year = year;
		Day = day;
		TimeOfDay = timeOfDay;
		DayCounted = dayCounted;
		FirstDay = firstDay;
	}
}
