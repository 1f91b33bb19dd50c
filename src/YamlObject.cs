/*
 * Wraps YamlDotNet's representation model so callers can walk a parsed document without type
 * checks or exceptions. load keeps only the first document's root, and get descends through
 * mappings, wrapping null whenever the node is not a mapping or the key is absent. This lets a
 * chain such as root.get("a").get("b") always reach a node, missing or not. The is* tests and the
 * i, d and s readers act only on scalars, and enumeration reaches a mapping's values only by
 * passing each yielded key back to get.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using YamlDotNet.Core;
using YamlDotNet.RepresentationModel;

/// <summary>
/// A node of a YAML document. A missing node answers false to every is*() test; a mapping enumerates its
/// keys and a sequence its items. A quoted scalar is always a string.
/// </summary>
public class YamlObject : IEnumerable<YamlObject>
{
    private readonly YamlNode node;

    private YamlObject(YamlNode node)
    {
        this.node = node;
    }

    public static YamlObject load(string text)
    {
        YamlStream stream = new YamlStream();
        stream.Load(new StringReader(text));
        // Text with no document, such as an empty string, gives a missing root instead of
        // throwing.
        return new YamlObject(stream.Documents.Count > 0 ? stream.Documents[0].RootNode : null);
    }

    public YamlObject get(string key)
    {
        // The key is wrapped in a new scalar node, so the lookup below relies on the mapping's
        // dictionary matching keys by node equality, not by reference.
        return get(new YamlObject(new YamlScalarNode(key)));
    }

    public YamlObject get(YamlObject key)
    {
        YamlMappingNode mapping = node as YamlMappingNode;
        // A missing key object (null node) or a non-mapping node both end in a missing result.
        if (mapping != null && key.node != null && mapping.Children.TryGetValue(key.node, out YamlNode value))
        {
            return new YamlObject(value);
        }
        return new YamlObject(null);
    }

    public int Count
    {
        get
        {
            if (node is YamlMappingNode mapping)
            {
                return mapping.Children.Count;
            }
            // Scalars and missing nodes count as 0.
            return node is YamlSequenceNode sequence ? sequence.Children.Count : 0;
        }
    }

    private string Plain
    {
        get
        {
            YamlScalarNode scalar = node as YamlScalarNode;
            // Quoted and block scalars give null here, which is why they never pass isInt or
            // isDouble.
            return scalar != null && scalar.Style == ScalarStyle.Plain ? scalar.Value : null;
        }
    }

    public bool isInt()
    {
        // "42" passes, but "3000000000" overflows int and fails here, so isDouble then answers
        // true for it.
        return Plain != null && int.TryParse(Plain, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
    }

    public bool isDouble()
    {
        // The !isInt test keeps the categories exclusive: "7" is only an int, while "1.5" and
        // "1e3" are doubles.
        return Plain != null && !isInt() && double.TryParse(Plain, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
    }

    public bool isString()
    {
        // A missing node, mapping or sequence is not a scalar, so all three tests answer false for
        // them.
        return node is YamlScalarNode && !isInt() && !isDouble();
    }

    public int i()
    {
        // This reads s() rather than Plain, so a quoted '5' still parses; a missing node gives
        // null, which int.Parse rejects with an ArgumentNullException.
        return int.Parse(s(), CultureInfo.InvariantCulture);
    }

    public double d()
    {
        return double.Parse(s(), CultureInfo.InvariantCulture);
    }

    public string s()
    {
        YamlScalarNode scalar = node as YamlScalarNode;
        return scalar == null ? null : scalar.Value;
    }

    public IEnumerator<YamlObject> GetEnumerator()
    {
        if (node is YamlMappingNode mapping)
        {
            foreach (KeyValuePair<YamlNode, YamlNode> pair in mapping.Children)
            {
                // Only keys are yielded; pass each one to get(YamlObject) to reach its value
                // without rebuilding the key.
                yield return new YamlObject(pair.Key);
            }
        }
        else if (node is YamlSequenceNode sequence)
        {
            foreach (YamlNode item in sequence.Children)
            {
                yield return new YamlObject(item);
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public override string ToString()
    {
        // A missing node prints "(none)"; others use YamlDotNet's own text form.
        return node == null ? "(none)" : node.ToString();
    }
}
