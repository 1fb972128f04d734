/*
 * Plain record pairing a RandomEventType with its description and response text.
 */
using UnityEngine;

public class RandomEventEntry
{
    public RandomEventType type;
    public string desc;
    public string CharResponse;
}
