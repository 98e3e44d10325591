/*
 * Holds a list of DefineReference values that can be copied with Clone and written to MessagePack
 * by a custom formatter. Serialize writes nil for a null collection; otherwise it writes an array
 * header followed by each element, using the resolver's DefineReference formatter. Deserialize
 * reads the same shape back and returns null when it reads nil.
 */
using MessagePack;
using MessagePack.Formatters;
using System.Collections;
using System.Collections.Generic;
using System;
using TouhouCardEngine.Interfaces;

namespace TouhouCardEngine
{
    /// <summary>
    /// 为单tag卡牌效果服务的数据对象
    /// </summary>
    [Serializable]
    [MessagePackFormatter(typeof(CardReferenceCollectionFormatter))]
    public class CardReferenceCollection : List<DefineReference>,ICloneable
    {
        public CardReferenceCollection()
        {

        }
        public CardReferenceCollection(IEnumerable<DefineReference> defRefs) : base(defRefs)
        {

        }
        public object Clone()
        {
            // The copy is a new list with the same elements; the elements themselves are not run
            // through Clone.
            return new CardReferenceCollection(this);
        }
    }

    public sealed class CardReferenceCollectionFormatter : IMessagePackFormatter<CardReferenceCollection>
    {

        public void Serialize(ref MessagePackWriter writer, CardReferenceCollection value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The formatter is looked up once before the loop, so every element uses the same
            // formatter.
            IMessagePackFormatter<DefineReference> formatter = options.Resolver.GetFormatterWithVerify<DefineReference>();

            int length = value.Count;
            // The header count must equal the number of elements written below, or readers will
            // misread the stream.
            writer.WriteArrayHeader(length);

            for (int i = 0; i < length; i++)
            {
                // A cancelled write can stop between elements.
                writer.CancellationToken.ThrowIfCancellationRequested();
                formatter.Serialize(ref writer, value[i], options);
            }
        }

        public CardReferenceCollection Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            IMessagePackFormatter<DefineReference> formatter = options.Resolver.GetFormatterWithVerify<DefineReference>();

            // For example, an array header of 3 makes the loop read three DefineReference values
            // in order.
            int length = reader.ReadArrayHeader();
            CardReferenceCollection result = new CardReferenceCollection();

            // DepthStep counts this nested level against the security depth limit, and the finally
            // block undoes it even when reading an element throws.
            options.Security.DepthStep(ref reader);
            try
            {
                for (int i = 0; i < length; i++)
                {
                    reader.CancellationToken.ThrowIfCancellationRequested();
                    result.Add(formatter.Deserialize(ref reader, options));
                }
            }
            finally
            {
                reader.Depth--;
            }

            return result;
        }
    }
}
