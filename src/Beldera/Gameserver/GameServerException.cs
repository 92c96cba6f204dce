/*
 * The base exception for game server errors, built from a message alone.
 */
using System;
using UnityEngine;

namespace Beldera.Gameserver
{
    public class GameServerException : Exception
    {
        public GameServerException(string message) : base(message)
        {
        }
    }
}
