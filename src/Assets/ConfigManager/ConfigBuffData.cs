/*
 * Data row for one buff configuration entry, with one public field per column and no methods of
 * its own.
 */
using UnityEngine;

public class ConfigBuffData : ConfigBase
{
    public int id;
    public string name;
    public int type;
    public float duration;
    public float value;
    public int overlap;
    public int mutex;
    public int flags;
    public int[] end_buffs;
    public string desc;
    public string icon;
    public int effect_pos;
    public string effect;
    public string camera_effect;
    public string snd;
    public string voice;
}
