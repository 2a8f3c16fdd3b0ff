/*
 * One node of a resolved dependency tree, holding the feature, the scripts from its meta file, and
 * the resolved nodes of its imports.
 */
using System.Collections.Generic;

namespace BelreNor.Features
{
	public class FeatureResolved
	{
		public Feature Feature { get; set; }
		public string Name { get { return Feature == null ? string.Empty : Feature.Name; } }
		public string MetaScriptFile { get; set; }
		public List<FeatureMetaScript> MetaScripts { get; set; }
		public List<FeatureMetaScript> MetaScriptsResolved
		{
			get
			{
				// Rebuilt on each read. Dependencies' scripts come first, depth-first, followed by
				// this node's own scripts.
				List<FeatureMetaScript> scripts = new List<FeatureMetaScript>();
				foreach(FeatureResolved resolver in Dependencies)
					scripts.AddRange(resolver.MetaScriptsResolved);
				scripts.AddRange(MetaScripts);
				return scripts;
			}
		}
		public List<FeatureResolved> Dependencies { get; set; }

		public FeatureResolved()
		{
			MetaScriptFile = string.Empty;
			MetaScripts = new List<FeatureMetaScript>();
			Dependencies = new List<FeatureResolved>();
		}
	}
}
