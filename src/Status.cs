/*
 * On start, sends the app id, escaped device model, a "-" subscription, escaped OS, store and app
 * version to a status server as query parameters. A coroutine then reads the space-separated
 * reply. Matching tokens switch three option flags, and Options is saved once, only if one of them
 * changed; a failed request is only logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Status : MonoBehaviour
{
    public string serverUrl = "https://status.example:8443/s";

    void Start()
    {
        string appid = "RingsOfWisdom";
        string uuid = SystemInfo.deviceUniqueIdentifier;
        string model = SystemInfo.deviceModel;
        model = WWW.EscapeURL(model);
        string store = Options.STORE;
        string subscription = "-";
        subscription = WWW.EscapeURL(subscription);
        string os = SystemInfo.operatingSystem;
        os = WWW.EscapeURL(os);
        string version = Application.version;

        string url = serverUrl + "?a=" + appid + "&m=" + model + "&s=" + subscription + "&v=" + os + "&l=" + store + "&d=" + version;
        WWW www = new WWW(url);
        StartCoroutine(WaitForRequest(www));
    }

    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        if (www.error == null)
        {
            Options options = Options.options();
            bool save = false;
            // A token must equal aee=, aew= or ael= followed by exactly 0 or 1. Anything else,
            // including a token with a trailing newline, is ignored. When a key repeats, the last
            // match wins.
            string[] words = www.text.Split(' ');
            foreach (string word in words)
            {
                if (word == "aee=0")
                {
                    if (options.aee != 0)
                    {
                        options.aee = 0;
                        save = true;
                    }
                }
                if (word == "aee=1")
                {
                    if (options.aee != 1)
                    {
                        options.aee = 1;
                        save = true;
                    }
                }

                if (word == "aew=0")
                {
                    if (options.aew != 0)
                    {
                        options.aew = 0;
                        save = true;
                    }
                }
                if (word == "aew=1")
                {
                    if (options.aew != 1)
                    {
                        options.aew = 1;
                        save = true;
                    }
                }

                if (word == "ael=0")
                {
                    if (options.ael != 0)
                    {
                        options.ael = 0;
                        save = true;
                    }
                }
                if (word == "ael=1")
                {
                    if (options.ael != 1)
                    {
                        options.ael = 1;
                        save = true;
                    }
                }
            }
            if (save)
            {
                options.Save();
            }
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
        }
    }
}
