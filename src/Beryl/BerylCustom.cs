/*
 * Adds no members to BerylClient and serves only as the base class of BerylGameClient.
 */
using MessagePack;
using MessagePack.Resolvers;
using Steamworks;
using UnityEngine;

namespace Beryl
{
	public class BerylCustom : BerylClient
	{
	}
}
