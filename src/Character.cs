/*
 * Network-synced character component that adds nothing to CharacterSet's serialization. It
 * forwards writing and reading to the base and returns the base's dirty result.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Character : CharacterSet
{
    //! UNetのSyncList用UNetVersionメソッドが無いとエラーになるので空の関数を定義
    void UNetVersion(){}

    public override bool OnSerialize(NetworkWriter writer, bool forceAll) 
    {
        bool dirty = false;
        if (base.OnSerialize(writer,forceAll)) 
        {
            dirty = true;
        }

        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState) 
    {
        base.OnDeserialize(reader, initialState);
    }
}
