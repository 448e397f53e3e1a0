/*
 * Queues gift notices and shows them one at a time in UIMessageBox. Each box's close callback
 * removes the finished entry and shows the next one.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftMsgbox {
    
    /// <summary>
    /// The head of the list is the entry whose box is on screen.
    /// </summary>
    private static LinkedList<ItemMsg> mMsgQueue = new LinkedList<ItemMsg>();
    private struct ItemMsg{
        public string title;
        public string body;
        public int atlas;
        public string item_sprite;
        public string item_name;
        public int item_number;
    }

    public static void show(string title, string body, int atlas, string item_sprite, string item_name, int item_number) {
        ItemMsg msg;
        msg.title = title;
        msg.body = body;
        msg.item_sprite = item_sprite;
        msg.atlas = atlas;
        msg.item_name = item_name;
        msg.item_number = item_number;

        mMsgQueue.AddLast(msg);
        // When the queue was empty, the entry is added twice: ShowNextCallback drops the first
        // copy and shows the second, and that copy is removed when its box closes. Example:
        // show(A) gives [A, A], and the call leaves [A] on screen; show(B) gives [A, B]; closing A
        // leaves [B] shown.
        if (mMsgQueue.Count == 1) {
            mMsgQueue.AddLast(msg);//hacky workaround for messagebox auto hide
            ShowNextCallback(false, false, null);
        }
    }

    private static void ShowNextCallback(bool response, bool isCancel, string input) {
        mMsgQueue.RemoveFirst();
        if (mMsgQueue.Count == 0) return ;
        ItemMsg msg = mMsgQueue.First.Value;
        
        // The item name and count fill the parameters that ShowMsgBox takes from its 13th and 14th
        // arguments.
        UIMessageBox.Show(msg.title, msg.body, UIMessageBox.ButtonStyle.OK, ShowNextCallback, string.Empty, "Yes", "No", "OK", false, msg.atlas, msg.item_sprite, 
            msg.item_name, msg.item_number /*innerLoopLimit*/, -1);
    }
}
