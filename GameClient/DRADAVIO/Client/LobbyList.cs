/*
 * Keeps the lobby collection and lets callers freeze its size while it is being walked. Between
 * PreventFromChangingSize and AllowToChangeSize, InsertLobby and RemoveLobby only record
 * DelayOperation entries. AllowToChangeSize then replays those entries in the order they were made
 * and clears the queue. At, GetLobby and GetCount see only the applied contents, so queued inserts
 * stay invisible until the size may change again.
 */
namespace DRADAVIO.Client
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    internal sealed class LobbyList : ILobbyList
    {
        // ILobbyListImplementation
        public ILobby At(int index)
        {
            if (index >= this.lobbyList_.Count) {
                return null;
            }
            return this.lobbyList_[index];
        }

        public int GetCount()
        {
            return this.lobbyList_.Count;
        }

        public void InsertLobby(Lobby lobby)
        {
            // Outside a frozen span the insert applies at once. No duplicate check is made, so the
            // same lobby can appear twice.
            if (this.canChangeSize_) {
                this.lobbyList_.Add(lobby);
            }
            else {
                this.delayOperations_.Add(new DelayOperation(DelayOperation.OpCode.Insert, lobby));
            }
        }

        public bool RemoveLobby(Lobby lobby)
        {
            if (this.canChangeSize_) {
                return this.lobbyList_.Remove(lobby);
            }
            else {
                // The check is against the current contents and the queued inserts, so a lobby
                // queued for insert gets its removal queued after it. A lobby already queued for
                // removal returns true again, and gets a second removal queued.
                if (this.lobbyList_.Contains(lobby) || this.delayOperations_.Contains(new DelayOperation(DelayOperation.OpCode.Insert, lobby))) {
                    this.delayOperations_.Add(new DelayOperation(DelayOperation.OpCode.Remove, lobby));
                    return true;
                }
                return false;
            }
        }
        // ---

        // ---
        public Lobby GetLobby(int index)
        {
            if (index >= this.lobbyList_.Count) {
                return null;
            }
            // The cast holds because InsertLobby, directly or through the replay, is the only way
            // entries are added, and it takes a Lobby.
            return (Lobby)(this.lobbyList_[index]);
        }
        // ---

        // ---
        internal void PreventFromChangingSize()
        {
            this.canChangeSize_ = false;
        }
        internal void AllowToChangeSize()
        {
            // The flag is reset before the replay, so later calls apply directly. Example: insert
            // A and then remove A while frozen, and A is absent after the replay. A queued removal
            // whose lobby is already gone does nothing.
            this.canChangeSize_ = true;

            foreach (var i in this.delayOperations_) {
                if (i.op == DelayOperation.OpCode.Insert) {
                    this.lobbyList_.Add(i.lobby);
                }
                else if (i.op == DelayOperation.OpCode.Remove) {
                    this.lobbyList_.Remove(i.lobby);
                }
            }
            this.delayOperations_.Clear();
        }
        // ---

        // ---
        List<ILobby> lobbyList_ = new List<ILobby>();
        /// <summary>
        /// Contains on this collection uses the struct's field-by-field equality, so a queued
        /// insert is found only when both op and lobby match.
        /// </summary>
        Collection<DelayOperation> delayOperations_ = new Collection<DelayOperation>();
        bool canChangeSize_ = true;
        // ---

        public struct DelayOperation
        {
            public enum OpCode
            { 
                Insert,
                Remove
            }

            public DelayOperation(OpCode opcode, Lobby lobby)
            {
                this.op = opcode;
                this.lobby = lobby;
            }

            public OpCode op;
            public Lobby lobby;
        }
    }
}
