/*
 * Joins space-separated words into one word, capitalising each word that follows a space, and
 * stores the result in translationContent; content must not be null.
 */
using System.Collections.Generic;
using UnityEngine;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.Utilities;

public class TranslationSceneComponent : SceneComponent
{
    public string content;
    public string translationContent;
    public void Translation()
    {
        List<int> indexs = new List<int>();
        // Records the index after each space. For "device run state", the spaces at 6 and 10 give
        // 7 and 11, and the result is "deviceRunState", with the first letter left as it is.
        for (int i = 0; i < content.Length; i++)
        {
            if (content[i] == ' ')
            {
                indexs.Add(i + 1);
            }
        }
        translationContent = "";
        for (int i = 0; i < content.Length; i++)
        {
            if (indexs.Contains(i))
            {
                translationContent += DataFrameComponent.String_FirstCharToUpper(content[i].ToString());
            }
            else
            {
                translationContent += content[i].ToString();
            }
        }
        translationContent = translationContent.Replace(" ", "");
    }

    public override void StartComponent()
    {
    }

    public override void EndComponent()
    {
    }
}
