/*
 * Names two story parts; Beginning is zero, so it is the default value.
 */
using UnityEngine;

public enum StoryPart
{
    Beginning,
    End,
};
