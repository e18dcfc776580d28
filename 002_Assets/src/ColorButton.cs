/*
 * Tags a UI object with the condition type it stands for.
 */
using Radiant.Boxes.Condition;
using UnityEngine;

public class ColorButton : MonoBehaviour
{ 
    public ConditionType conditionType;		
}
