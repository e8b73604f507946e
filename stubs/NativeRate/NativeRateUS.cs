// Stand-in for the native "rate this app" dialog plugin: the dialog prints itself and settles with the host's answer.
using RSG;
using UnityEngine;

public enum MESSAGE_STATE
{
    RATED,
    REMIND,
    CLOSED,
    UNKNOWN
}

public class NativeRateUS
{
    static readonly object sync = new object();
    static NativeRateUS openDialog;

    readonly string title;
    readonly string message;
    string appLink;
    Promise<MESSAGE_STATE> answer;

    public NativeRateUS(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void SetAppLink(string link)
    {
        appLink = link;
    }

    // Opens the dialog; the promise settles with the player's answer.
    public IPromise<MESSAGE_STATE> InitRateUS()
    {
        answer = new Promise<MESSAGE_STATE>();
        lock (sync) openDialog = this;
        Debug.Log("Rate dialog: " + title + " - " + message + " [RATED | REMIND | CLOSED]");
        return answer;
    }

    // Host hook: the player answers the open dialog; RATED opens the app's store page.
    public static void Answer(MESSAGE_STATE state)
    {
        NativeRateUS dialog;
        lock (sync)
        {
            dialog = openDialog;
            openDialog = null;
        }
        if (dialog == null)
        {
            Debug.Log("Rate dialog: none open");
            return;
        }
        Debug.Log("Rate dialog answered: " + state);
        if (state == MESSAGE_STATE.RATED && dialog.appLink != null)
            Application.OpenURL(dialog.appLink);
        dialog.answer.Resolve(state);
    }
}
