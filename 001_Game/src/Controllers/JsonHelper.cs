/*
 * Serializes objects to and from JSON through the MongoDB BSON library, and to and from bytes
 * through MessagePack. init must run before the JSON calls: it registers a serializer for values
 * typed as object, builds class maps for the listed engine, network, replay and save types, and
 * then sets isInited. toJson and fromJson each register CustomClassMapConvention for every type
 * under one name for the length of the call and remove it afterwards. The convention maps declared
 * fields instead of properties and leaves out default or null fields.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;
using System.Linq.Expressions;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization.Conventions;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Bson.Serialization.Attributes;
using MessagePack;
using NitoriNetwork.Common;
using Game.Replays;
using Game;
using Game.PVE;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Controllers
{
	public static class JsonHelper
	{
		public static bool isInited { get; private set; }

		/// <summary>
		/// Holds the CustomClassMapConvention pack that toJson and fromJson register; it is null
		/// until init runs.
		/// </summary>
		private static ConventionPack conventions;
		/// <summary>
		/// Indented settings that toJson uses when readFriendly is set; null before init.
		/// </summary>
		public static JsonWriterSettings readFriendlyWriterSettings;

		public static void init()
		{
			conventions = new ConventionPack { new CustomClassMapConvention() };
			readFriendlyWriterSettings = new JsonWriterSettings { Indent = true };
			// Values held as object (props, default values, the written object itself) may be of any type.
			BsonSerializer.TryRegisterSerializer(new ObjectSerializer(ObjectSerializer.AllAllowedTypes));
			registerClass<ExecuteResult<string>>();
			registerClass<ExecuteResult<LobbyRoomData>>();
			registerClass<ExecuteResult<LobbyRoomData[]>>();
			registerClass<ExecuteResult<DeckDataItem[]>>();
			registerClass<ExecuteResult<ClientUpdateInfo>>();
			registerClass<ExecuteResult<PublicBasicUserInfo>>();

			registerClass<DefineReference>();
			registerClass<BuffReference>();
			registerClass<EventReference>();
			registerClass<EventArgReference>();
			registerClass<CardReference>();

			registerClass<SerializableAttackModifier>();
			registerClass<SerializableLifeModifier>();
			registerClass<SerializableCostModifier>();
			registerClass<SerializableTagModifier>();
			registerClass<SerializableKeywordsModifier>();
			registerClass<SerializableSpellDamageModifier>();
			registerClass<SerializableDamageReduceModifier>();
			registerClass<SerializableCustomPropertyModifier>();

			registerClass<SerializableActionNode>();
			registerClass<SerializableActiveEntryNode>();
			registerClass<SerializablePassiveEntryNode>();
			registerClass<SerializableEventEntryNode>();
			registerClass<SerializableAuraEntryNode>();
			registerClass<SerializableGeneratedEntryNode>();
			registerClass<SerializableGeneratedReturnNode>();

			registerClass<EffectTag>();
			registerClass<EventVarName>();
			registerClass<ObjectProxy>();

			registerClass<CardType>();
			registerClass<GeneratedEffect>();
			registerClass<CompareOperator>();
			registerClass<IntegerOperator>();
			registerClass<LogicOperator>();
			registerClass<Pair>();

			registerClass<ActionValueRef>();
			registerClass<SerializableActionValueRef>();
			registerClass<SerializableFunctionNode>();
			registerClass<GeneratedAura>();
			registerClass<SerializableActiveEffect>();
			registerClass<SerializablePassiveEffect>();
			registerClass<SerializableEventEffect>();
			registerClass<SerializableAuraEffect>();

			registerClass<SerializableReplayMeta>();
			registerClass<SerializableReplayData>();
			registerClass<SerializableReplayPlayerData>();

			registerClass<SerializableHearthstoneOption>();
			registerClass<Response>();
			registerClass<AttackResponse>();
			registerClass<DiscoverResponse>();
			registerClass<InitReplaceResponse>();
			registerClass<SurrenderResponse>();
			registerClass<TurnEndResponse>();
			registerClass<UseResponse>();

			registerClass<SerializableGeneratedRuleLogic>();
			registerClass<SerializableGeneratedRuleGameLogic>();
			registerClass<SerializableGeneratedRuleEventLogic>();
			registerClass<SerializableGameRuleEntryNode>();
			registerClass<SerializableEventRuleEntryNode>();

			registerClass<SerializableSaveData>();
			registerClass<SerializableCardGem>();
			JsonHelper.isInited = true;
		}


		public static string toJson(this object obj, bool readFriendly = false)
		{
			// The filter accepts every type, and the finally block removes the registration even
			// when serialization throws, so each call ends with the convention no longer
			// registered.
			ConventionRegistry.Register("CustomClassMapConvention", conventions, t => { return true; });
			var settings = readFriendly ? JsonHelper.readFriendlyWriterSettings : null;

			try
			{
				return obj.ToJson(settings);
			}
			finally
			{
				ConventionRegistry.Remove("CustomClassMapConvention");
			}
		}
		public static T fromJson<T>(string json)
		{
			ConventionRegistry.Register("CustomClassMapConvention", conventions, t => { return true; });

			try
			{
				return BsonSerializer.Deserialize<T>(json);
			}
			finally
			{
				ConventionRegistry.Remove("CustomClassMapConvention");
			}
		}

		/// <summary>
		/// Uses MessagePackSerializer with its default options; the JSON class maps and the
		/// convention play no part here.
		/// </summary>
		public static byte[] toBytes(this object obj)
		{
			return MessagePackSerializer.Serialize(obj);
		}
		public static T fromBytes<T>(byte[] bytes)
		{
			return MessagePackSerializer.Deserialize<T>(bytes);
		}

		private static void registerClass<T>()
		{
			// The check lets init run more than once, since RegisterClassMap rejects a type that
			// already has a class map.
			if (BsonClassMap.IsClassMapRegistered(typeof(T)) == false)
			{
				var c = BsonClassMap.RegisterClassMap<T>();
			}
		}

	}

	public class CustomClassMapConvention : IClassMapConvention
	{
		public string Name { get; } = "FieldOnlyClassMapConvention";


		/// <summary>
		/// Walks from the given map up through each base class map, so every level of an
		/// inheritance chain is rewritten; the loop ends when BaseClassMap is null.
		/// </summary>
		public void Apply(BsonClassMap classMap)
		{
			while (classMap is { })
			{
				// A type built through its BsonConstructor (the engine's references) keeps the
				// properties the constructor takes.
				if (classMap.ClassType.GetConstructors().Any(c => c.GetCustomAttribute<BsonConstructorAttribute>() != null))
				{
					classMap = classMap.BaseClassMap;
					continue;
				}
				// ToArray copies the member maps first, so unmapping does not alter the sequence
				// being enumerated; only properties declared at this level are removed.
				foreach (var memberMap in classMap.DeclaredMemberMaps.ToArray())
				{
					if (memberMap.MemberInfo.MemberType == MemberTypes.Property)
					{
						classMap.UnmapMember(memberMap.MemberInfo);
					}
				}
				// Maps every declared instance field, public or not, except those marked
				// BsonIgnore or NonSerialized; inherited fields are handled when the loop reaches
				// the base map.
				foreach (var fieldInfo in classMap.ClassType.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f=>f.GetCustomAttribute<BsonIgnoreAttribute>()==null && f.GetCustomAttribute<NonSerializedAttribute>()==null))
				{
					var m = classMap.MapMember(fieldInfo);
					// A value-type field gets its type's default, such as 0 for an int, and is
					// left out of the output when it holds that value; a reference-type field is
					// left out when null.
					if (fieldInfo.FieldType.IsValueType)
					{
						m.SetDefaultValue(Activator.CreateInstance(fieldInfo.FieldType));
						m.SetIgnoreIfDefault(true);
					}
					else
					{
						m.SetIgnoreIfNull(true);
					}
				}
				classMap = classMap.BaseClassMap;
			}
		}
	}
}
