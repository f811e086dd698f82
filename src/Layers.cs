/*
 * Holds the physics layer indexes and their matching bit masks, for assigning layers and for
 * layer-mask queries.
 */
using UnityEngine;

public class Layers
{
    public static int DEFAULT = 0;

    /// <summary>
    /// Each mask is 1 shifted by its layer index; for example, MASK_TERRAIN is 1&lt;&lt;13 = 8192
    /// for TERRAIN 13. Masks combine with |, as in MASK_RAIDER | MASK_RAIDERAIR for both raider
    /// layers.
    /// </summary>
    public static int MASK_DEFAULT = (1<<0);
    public static int MASK_TRANSPARENTFX = (1<<1);
    public static int MASK_IGNORERAYCAST = (1<<2);
    public static int MASK_WATER = (1<<4);
    public static int MASK_UI = (1<<8);
    public static int MASK_CAMERABOUNDS = (1<<11);
    public static int MASK_SELECTED = (1<<12);
    public static int MASK_TERRAIN = (1<<13);
    public static int MASK_PATH = (1<<14);
    public static int MASK_RESOURCE = (1<<15);
    public static int MASK_BUILDSITE = (1<<16);
    public static int MASK_UI3D = (1<<17);
    public static int MASK_PATHCONSTRAINT = (1<<18);
    public static int MASK_RAIDER = (1<<20);
    public static int MASK_RAIDERAIR = (1<<21);
    public static int MASK_HUMAN = (1<<22);
    public static int MASK_HUMANAIR = (1<<23);
    public static int MASK_BUG = (1<<24);
    public static int MASK_KILLPLANE = (1<<27);
    public static int MASK_STUNNED = (1<<28);
    public static int MASK_WORK_DIVIDER = (1<<30);

    /// <summary>
    /// These are plain indexes for GameObject.layer. Each must stay equal to the shift in its MASK_
    /// pair, or queries built from the mask miss objects placed on that layer.
    /// </summary>
    public static int TRANSPARENTFX = 1;
    public static int IGNORERAYCAST = 2;
    public static int WATER = 4;
    public static int UI = 8;
    public static int CAMERABOUNDS = 11;
    public static int SELECTED = 12;
    public static int TERRAIN = 13;
    public static int PATH = 14;
    public static int RESOURCE = 15;
    public static int BUILDSITE = 16;
    public static int UI3D = 17;
    public static int PATHCONSTRAINT = 18;
    public static int RAIDER = 20;
    public static int RAIDERAIR = 21;
    public static int HUMAN = 22;
    public static int HUMANAIR = 23;
    public static int BUG = 24;
    public static int KILLPLANE = 27;
    public static int STUNNED = 28;
    public static int WORK_DIVIDER = 30;

}
