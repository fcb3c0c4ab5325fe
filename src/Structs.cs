/*
 * Serializable data for one dialogue: lines of speaker id and text, an end prompt with its options
 * and three follow-up line lists, and a callback.
 */
using System;
using System.Collections.Generic;


[Serializable]
public struct Dialogue {
	public string ID;//"VN1_Intro"
	public List<DialogueText> dialogueText;
    public EndText endText;
	public Action callback;
}
[Serializable]
public struct DialogueText
{
	public int HeroID;
	public string TalkText;
}
[Serializable]
public struct EndText {
	public string ChooseText;
    public List<string> Choose;
	public List<DialogueText> dialogueTextA, dialogueTextB, dialogueTextC;
}
