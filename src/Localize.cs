/*
 * Attribute for fields that records a context string plus either a copy target or a voiceline flag
 * with an audio clip; fields a constructor doesn't set stay null or false.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public sealed class Localize : Attribute
{
    public readonly string context;
    public readonly string copyOriginalTo;
    public readonly bool isVoiceline;
    public readonly string audioClip;

    public Localize(string context)
    {
        this.context = context;
    }
    
    public Localize(string context, string copyOriginalTo)
    {
        this.context = context;
        this.copyOriginalTo = copyOriginalTo;
    }
    
    public Localize(string context, bool isVoiceline, string audioClip)
    {
        this.context = context;
        this.isVoiceline = isVoiceline;
        this.audioClip = audioClip;
    }
}
