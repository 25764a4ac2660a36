/*
 * Reads YAML text through YamlTokenReader into a tree of YamlObject, YamlArray and YamlValue
 * tokens, then checks that tree's shape and its scalar values. The helpers read, value and get
 * assert each token's type or each key's presence, so a wrong shape fails at the step that meets
 * it.
 */
using System.IO;
using System.Text;
using RENMETIX.ModKit.Yaml;
using Xunit;

public class YamlTests
{
	static YamlObject read(string text)
	{
		// The name given here comes back as the errorContext of a reader exception.
		using (var reader = new YamlTokenReader(new MemoryStream(Encoding.UTF8.GetBytes(text)), "mod.yaml"))
			return reader.Read();
	}

	static string value(YamlToken token) => Assert.IsType<YamlValue>(token).Value;

	static YamlToken get(YamlObject obj, string key)
	{
		Assert.True(obj.TryGetValue(key, out var token), key);
		return token;
	}

	[Fact]
	public void ModFileReadsIntoNestedTokens()
	{
		// Comments are skipped even when indented, numbers stay strings, and quotes and escapes
		// are removed; {} gives an empty object, and a key with nothing after it gives a Null
		// token.
		var root = read("# a mod\n  # indented note\nname: \"Big \\\"Drill\\\"\"\nversion: 1.2\nitems:\n  - id: drill\n    cost: 3\n  - id: 'pipe'\ntags:\n  - fast\n  - cheap\nempty: {}\nnone:\nsettings:\n  speed: 2\n  sub:\n    depth: 7\nlast: x\n");
		Assert.Equal("Big \"Drill\"", value(get(root, "name")));
		Assert.Equal("1.2", value(get(root, "version")));
		var items = Assert.IsType<YamlArray>(get(root, "items"));
		Assert.Equal(2, items.Length);
		var first = Assert.IsType<YamlObject>(items[0]);
		Assert.Equal("drill", value(get(first, "id")));
		Assert.Equal("3", value(get(first, "cost")));
		Assert.Equal("pipe", value(get(Assert.IsType<YamlObject>(items[1]), "id")));
		var tags = Assert.IsType<YamlArray>(get(root, "tags"));
		Assert.Equal(new[] { "fast", "cheap" }, new[] { value(tags[0]), value(tags[1]) });
		Assert.Empty(Assert.IsType<YamlObject>(get(root, "empty")));
		Assert.Equal(YamlToken.TokenType.Null, get(root, "none").Type);
		var settings = Assert.IsType<YamlObject>(get(root, "settings"));
		Assert.Equal("2", value(get(settings, "speed")));
		Assert.Equal("7", value(get(Assert.IsType<YamlObject>(get(settings, "sub")), "depth")));
		Assert.Equal("x", value(get(root, "last")));
	}

	[Fact]
	public void BadYamlThrowsWithContext()
	{
		var duplicate = Assert.Throws<YamlTokenReaderException>(() => read("a: 1\nb: 2\na: 3\n"));
		Assert.Equal("mod.yaml", duplicate.errorContext);
		Assert.Contains("'a'", duplicate.Message);
		// A tab in indentation, a key indented under a scalar and a bare scalar at the top all
		// throw.
		Assert.Throws<YamlTokenReaderException>(() => read("a:\n\tb: 1\n"));
		Assert.Throws<YamlTokenReaderException>(() => read("a: 1\n  b: 2\n"));
		Assert.Throws<YamlTokenReaderException>(() => read("plain\n"));
	}

	[Fact]
	public void EscapedBackslashBeforeNStaysABackslashAndN()
	{
		// The escaped backslash is read first, so the n after it stays a letter while the final \n
		// becomes a newline; in single quotes the doubled backslash likewise reads as one.
		var root = read("path: \"C:\\\\new\\n\"\nother: 'D:\\\\net'\n");
		Assert.Equal("C:\\new\n", value(get(root, "path")));
		Assert.Equal("D:\\net", value(get(root, "other")));
	}

	[Fact]
	public void DashAloneOnItsLineHoldsTheNestedContentBelowIt()
	{
		var items = Assert.IsType<YamlArray>(get(read("items:\n  -\n    id: drill\n    cost: 3\n  -\n    id: pipe\n"), "items"));
		Assert.Equal(2, items.Length);
		Assert.Equal("3", value(get(Assert.IsType<YamlObject>(items[0]), "cost")));
		Assert.Equal("pipe", value(get(Assert.IsType<YamlObject>(items[1]), "id")));
	}
}
