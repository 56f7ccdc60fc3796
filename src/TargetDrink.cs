/*
 * Editor-created asset holding one target drink's color, cost, name and description.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TargetDrink", menuName = "Scriptable Objects/TargetDrink")]
public class TargetDrink : ScriptableObject
{
    public Color targetDinkColor;
    public int cost;
    public string targetDrinkName;
    public string targetDrinkDescription;
}
