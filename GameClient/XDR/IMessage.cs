using System;
using System.IO;

namespace XDR
{
    /**
     * Base interface to all XDR messages.
     */
    public abstract class IMessage
    {
    	/**
    	 * @returns The message identifier
    	 */
    	public abstract int GetID();
    
    	/**
    	 * @returns The message name
    	 */
    	public abstract String GetName();
    	
    	/**
    	 * @returns The message's serialized length in bytes.
    	 */
    	public abstract int GetLength();
    
    	/**
    	 * Serializes the message to the given stream
    	 * @param Stream Stream to write the message to
    	 */
    	public abstract void Save(BinaryWriter Stream);
    
    	/**
    	 * Deserializes a message from the given stream
    	 * @param Stream Stream to read the message from
    	 */
    	public abstract void Load(BinaryReader Stream);
    
    	/**
    	 * @param bSubMsgFlag Whether the message is a sub-messages
    	 */
    	public abstract void SetSubMessageFlag(bool bSubMsgFlag);
    
    	/**
    	 * @return Whether the message is a sub-messages
    	 */
    	public abstract bool GetSubMessageFlag();
    }    
}
