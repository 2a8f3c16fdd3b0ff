/*
 * Reads a feature's meta file into executable blocks and keeps the blocks whose first word names a
 * feature, properties or paths section as FeatureMetaScripts. The options on those same blocks are
 * then used to find imported and ignored features. ResolveFeature builds a FeatureResolved tree
 * recursively, carrying a copy of the import chain down each branch to detect cycles, plus one
 * shared ignore list filled only by the outermost call. A dependency name is looked up relative to
 * the importer's directory first, then across every namespace prefix. MergeCommonTasks folds
 * scripts with the same target name into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelreNor.Parsers;
using BelreNor.Utils;

namespace BelreNor.Features
{
	/// <summary>
	/// An import or ignore entry. The two flags record which alias family the entry was read from.
	/// </summary>
	public class ImportedFeature
	{
		public string Name { get; set; }
		public bool IsPrivateImport { get; set; }
		public bool IsVirtualImport { get; set; }

		public ImportedFeature(string name)
		{
			Name = name;
			IsPrivateImport = IsVirtualImport = false;
		}

		public ImportedFeature(string name, bool is_private_import, bool is_virtual_import)
		{
			Name = name;
			IsPrivateImport = is_private_import;
			IsVirtualImport = is_virtual_import;
		}
	}

	public class FeatureMetaScriptParser
	{
        public const string StartToken = "!=->";
        public const string EndToken = "<-=!";

		private IMetaScriptParser _parser;
		/// <summary>
		/// Only blocks whose first word, lowercased, is one of these become scripts.
		/// </summary>
		static readonly string[] script_keys = new string[]{"feature", ".feature", ".properties", "properties", ".paths", "paths"};
		/// <summary>
		/// A feature imported with one of these arguments has its paths blocks dropped.
		/// </summary>
		static readonly string[] ignore_path_import_arg_aliases = new string[]{"ignore-paths", ".ignore-paths", "ignore_paths", ".ignore_paths"};
		static readonly string[] path_keys = new string[]{"paths", ".paths"};
		/// <summary>
		/// Alias families for import and ignore options. The private and private-virtual families
		/// are read only for top-level features.
		/// </summary>
		static string[] _import_aliases = new string[] {"imports", "import", "inherits", "inherit", "include", "includes"};
		static string[] _private_import_aliases = new string[] { "privately_imports", "private_import", "import_private", "imports_private", "inherits_privately", "inherit_private", "include_private", "includes_private", "private_includes", "includes_privately" };
		static string[] _virtual_import_aliases = new string[] { "imports_virtual", "import_virtual", "inherits_virtual", "inherit_virtual", "include_virtual", "includes_virtual", "virtual_include", "virtual_includes", "virtual_import", "virtual_imports", "virtual_inherit", "virtual_inherits" };
		static string[] _private_virtual_import_aliases = new string[] { "imports_private_virtual", "import_private_virtual", "inherits_private_virtual", "inherit_private_virtual", "include_private_virtual", "includes_private_virtual", "imports_virtual_private", "import_virtual_private", "inherits_virtual_private", "inherit_virtual_private", "include_virtual_private", "includes_virtual_private" };
		static string[] _ignore_aliases = new string[] {"ignore", "ignores"};
		static string[] _private_ignore_aliases = new string[] { "ignore_private", "ignores_private", "private_ignores", "private_ignore" };
		static string[] _virtual_ignore_aliases = new string[] { "ignore_virtual", "ignores_virtual", "virtual_ignores", "virtual_ignore" };
		static string[] _private_virtual_ignore_aliases = new string[] { "ignore_private_virtual", "ignores_private_virtual", "ignore_virtual_private", "ignores_virtual_private" };

		private static ICFileParser c_parser { get; set; }
		private static BelreNor.Parsers.IOptionParser option_parser { get; set; }

		/// <summary>
		/// Builds one C parser shared by every instance.
		/// </summary>
		static FeatureMetaScriptParser()
		{
			option_parser = new OptionParser();
			c_parser = new CFileParser(option_parser);
		}

		private static List<ExecutableBlock> parse_executable_blocks(string file)
		{
			return c_parser.ParseMultilineExecutableBlocks(System.IO.File.ReadAllText(file), "");
		}
		
		public FeatureMetaScriptParser(IMetaScriptParser parser)
		{
			_parser = parser;
		}

		public List<FeatureMetaScript> ParseMetaScripts(ExecutableBlock block, out List<AllOptions> options_extracted, string feature_import_args)
		{
			List<FeatureMetaScript> scripts_found = new List<FeatureMetaScript>();
			options_extracted = new List<AllOptions>();

			AllOptions options = block.AttemptToParseAllOptions(1);
			string decl_word = options.Arg0.ToLower();
			// For example, an import written as "gfx/render:ignore-paths" sets that feature's
			// ImportArguments to "ignore-paths", so its "paths" block yields no script.
			if(path_keys.Contains(decl_word.ToLower()) && ignore_path_import_arg_aliases.Contains(feature_import_args.ToLower()))
				return scripts_found;

			if(script_keys.Contains(decl_word))
			{
				// The first line is dropped and the rest becomes the script body. TargetName keeps
				// Arg0's original case.
				string[] arr_lines = block.Lines.Skip(1).ToArray();
				scripts_found.Add(new FeatureMetaScript(options.Arg0, arr_lines, block.Filename));
				// Options are added only when a script is added, so both output lists stay the
				// same length.
				options_extracted.Add(options);
			}
			return scripts_found;
		}

		public FeatureResolved ResolveFeature(Feature feature, List<Feature> all_features)
		{
			// Starts with an empty ignore list and an empty import chain; an empty chain marks the
			// outermost call.
			return ResolveFeatureDependencies(feature, all_features, new List<Feature>(), new List<string>());
		}

		private FeatureResolved ResolveFeatureDependencies(Feature feature, List<Feature> all_features, List<Feature> features_to_ignore, List<string> feature_graph)
		{
			FeatureResolved root_node = new FeatureResolved();
			root_node.Feature = feature;
			root_node.MetaScriptFile = feature.MetaFile;

			string feature_meta_file = feature.MetaFile;
			if(string.IsNullOrEmpty(feature_meta_file) || string.IsNullOrWhiteSpace(feature_meta_file))
				// No meta file.
				return root_node;

			// The meta file is read from disk on every resolve, including when one dependency is
			// reached through two importers.
			List<ExecutableBlock> code_blocks = c_parser.ParseExecutableBlocks(System.IO.File.ReadAllText(feature_meta_file), feature_meta_file);
			List<FeatureMetaScript> found_scripts = new List<FeatureMetaScript>();
			List<AllOptions> scripts_options_extracted = new List<AllOptions>();
			foreach(ExecutableBlock block in code_blocks)
			{
				List<AllOptions> options_extracted;
				List<FeatureMetaScript> scripts_found = ParseMetaScripts(block, out options_extracted, feature.ImportArguments);
				foreach(FeatureMetaScript script in scripts_found)
					script.SourceFeature = feature;
				found_scripts.AddRange(scripts_found);
				scripts_options_extracted.AddRange(options_extracted);
			}
			
			root_node.MetaScripts = found_scripts;

			// Only the outermost feature's ignore options are applied. An ignored name that cannot
			// be found throws unless it was listed as virtual.
			if(feature_graph.Count == 0)
			{
				// Exctract options: ignore, imports
				// Add the feature dependencies to ignore...
				List<ImportedFeature> dependencies_to_ignore = get_list_of_dependencies_to_ignore(scripts_options_extracted, feature.IsTopLevel);
				foreach(ImportedFeature dep in dependencies_to_ignore)
				{
					Feature dep_to_ignore = find_feature(dep.Name, feature.RelativeDirectory, all_features);
					if(dep_to_ignore == null && !dep.IsVirtualImport)
						throw new UnknownFeatureException("could not locate '" + dep.Name + "' dependency to ignore.");
					if(dep_to_ignore != null)
						features_to_ignore.Add(dep_to_ignore);
				}
			}

			// The name is added after the ignore step, so recursive calls see a non-empty chain
			// and skip it.
			feature_graph.Add(feature.Name);

			List<ImportedFeature> dependencies_to_add = get_list_of_dependencies(scripts_options_extracted, feature.IsTopLevel);
			foreach(ImportedFeature imported_feature in dependencies_to_add)
			{
				string dep = imported_feature.Name;
				// Splits "name:args" at the first colon, e.g. "gfx/render : ignore-paths" gives
				// "gfx/render" and "ignore-paths". A colon at index 0 leaves the whole text as the
				// name.
				int x = dep.IndexOf(':');
                string dep_name, dep_args;
                if(x > 0)
                {
                    dep_name = dep.Substring(0, x).Trim();
                    dep_args = dep.Substring(x+1, dep.Length - x - 1).Trim();
                }
                else
                {
                    dep_name = dep;
                    dep_args = string.Empty;
                }

                Feature dep_feature = null;
                try
                {
                    dep_feature = find_feature(dep_name, feature.RelativeDirectory, all_features);
					if(dep_feature != null)
					{
						// Dependencies on the ignore list are skipped by exact name match.
						Feature ignored_feature = features_to_ignore.Find(f => f.Name == dep_feature.Name);
						if(ignored_feature != null)
							continue;
					}
                }
                catch(UnknownFeatureException ex)
                {
                	// find_feature throws when a name is ambiguous. For virtual imports this is
                	// swallowed, dep_feature stays null and the import is skipped.
                	if(!imported_feature.IsVirtualImport)
                	{
	                    feature_graph.Add(dep_name);
	                    throw new UnknownFeatureException(ex.Message + ": " + dependency_graph_to_string(feature_graph));
                    }
                }

				if(dep_feature != null)
				{
                    // Arguments are written onto the shared Feature object, and ParseMetaScripts
                    // reads them when this dependency is resolved.
                    dep_feature.ImportArguments = dep_args;

					// A cycle means the dependency is this feature itself or already on the chain
					// (case-insensitive). If A imports B and B imports A, the message reads "A > B
					// > A".
					if(feature.Name == dep_feature.Name || enumerator_contains_ci(feature_graph, dep_feature.Name))
					{
						feature_graph.Add(dep_feature.Name);
						throw new CyclicDependencyFeatureException("cyclic dependency detected: " + dependency_graph_to_string(feature_graph));
					}

					// Each branch gets its own copy of the chain so siblings do not see each
					// other, while the ignore list stays shared across the whole tree.
					root_node.Dependencies.Add(ResolveFeatureDependencies(dep_feature, all_features, features_to_ignore, new List<string>(feature_graph)));
				}
				else
				{
					// An unresolved non-virtual import throws; an unresolved virtual import is
					// silently skipped.
					if(!imported_feature.IsVirtualImport)
					{
						feature_graph.Add(dep_name);
	                	throw new UnknownFeatureException("Could not locate '" + dep_name + "' dependency: " + dependency_graph_to_string(feature_graph));
					}
				}
			}

			return root_node;
		}

		private static string to_absolute_path(string relative_path, string feature_dep)
		{
			// Resolves the name against the importer's directory and removes the current
			// directory's prefix. With current directory "/work", directory "gfx" and name
			// "../core", "/work/core" becomes "core".
			return System.IO.Path.GetFullPath(System.IO.Path.Combine(relative_path, feature_dep)).Replace(Environment.CurrentDirectory, string.Empty).Trim(new char[]{'\\', '/'}).Replace('\\', '/');
		}

		private static bool enumerator_contains_ci(IEnumerable<string> list, string value)
		{
			string t_value = value.ToLower();
			foreach(string item in list)
				if(item.ToLower() == t_value)
					return true;
			return false;
		}

		private static Feature find_feature(string feature_name, string relative_directory, List<Feature> all_features)
		{
			// A leading separator marks a rooted name, which is looked up only exactly and never
			// across namespaces.
			if(feature_name.StartsWith("/") || feature_name.StartsWith("\\"))
			{
				// We know it's a absolute path...
				string absolute_name = feature_name.Trim(new char[] { '/', '\\' }).Replace('\\', '/');
				return find_feature_from_list_of_features(absolute_name, all_features);
			}

			string trimmed_name = feature_name.Trim(new char[] { '/', '\\' }).Replace('\\', '/');
			string feature_name_abs_search = to_absolute_path(relative_directory, feature_name);

			// An exact relative lookup comes first; the namespace search runs only if that finds
			// nothing.
			Feature found_in_list = find_feature_from_list_of_features(feature_name_abs_search, all_features);
			if(found_in_list == null)
			{
				List<Feature> multiple_features = find_all_features_across_namespaces(trimmed_name, all_features);
				// One namespace match is taken and several throw. With none, null is returned.
				if(multiple_features.Count == 1)
					found_in_list = multiple_features[0];
				else if(multiple_features.Count > 1)
				{
					// Have to have it clarified...
					throw new UnknownFeatureException("Could not resolve '" + feature_name + "' dependency (found multiple matches)");
				}
			}

			return found_in_list;
		}

		private static Feature find_feature_from_list_of_features(string name, List<Feature> all_features)
		{
			foreach(Feature feature in all_features)
				if(feature.Name.ToLower() == name)
					return feature;
			return null;
		}

		private static List<Feature> find_all_features_across_namespaces(string name, List<Feature> all_features)
		{
			List<Feature> found_features = new List<Feature>();
			// The empty prefix is included so that top-level names are also tried.
			List<string> namespace_tree = new List<string>(){""};
			foreach(Feature feature in all_features)
				populate_namespace_tree(feature.RelativeDirectory, namespace_tree);

			foreach(string rel_folder in namespace_tree)
			{
				string combine_name_with_namespace = Feature.JoinNamespaces(new string[] { rel_folder, name });
				Feature found_in_list = find_feature_from_list_of_features(combine_name_with_namespace, all_features);
				if(found_in_list != null)
					found_features.Add(found_in_list);
			}

			return found_features;
		}

		private static void populate_namespace_tree(string path, List<string> namespace_tree_output)
		{
			// Adds every cumulative prefix of the directory, e.g. segments x, y, z add x, then x
			// joined with y, then x, y and z joined.
			string[] namespaces = path.Split(new char[]{Feature.NamespaceDelimitor});
			string path_tmp = string.Empty;
			foreach(string ns in namespaces)
			{
				path_tmp = Feature.JoinNamespaces(new string[] { path_tmp, ns });
				if(!namespace_tree_output.Contains(path_tmp))
					namespace_tree_output.Add(path_tmp);
			}
		}

		private static string dependency_graph_to_string(IEnumerable<string> feature_graph)
		{
			StringBuilder sb = new StringBuilder();
			foreach(string name in feature_graph)
				sb.Append(name + " > ");
			// Turns "A > B > " into "A > B".
			return sb.ToString().TrimEnd(new char[]{'>', ' '});
		}

		private static List<ImportedFeature> get_list_of_dependencies_matching_flag(List<AllOptions> all_options, string[] flag_aliases, Func<ImportedFeature, ImportedFeature> found_feature_callback)
		{
			// The first matching flag wins.
			foreach(AllOptions options in all_options)
			{
				if(options.Options.Length == 0)
					continue;

				Option found = options.FindOption(flag_aliases);
				if(found != null)
				{
					string[] raw_values = found.ValuesDowncased;
					List<ImportedFeature> features_to_add = new List<ImportedFeature>();

					foreach(string raw_value in raw_values)
					{
						// In a comma list, the first entry is a full name and each later entry is
						// joined to that entry's directory. "gfx/render,mesh" yields "gfx/render"
						// plus "mesh" joined under "gfx".
						string[] trimmed_raws = raw_value.Split(new char[]{','});
						// Get folder name from the first file which will be the meta file as expected...
						string rel_path = System.IO.Path.GetDirectoryName(trimmed_raws[0]);
						// Begin the test with the first argument - which we always assume is the proper name of our imported feature...
						features_to_add.Add(found_feature_callback.Invoke(new ImportedFeature(trimmed_raws[0])));
						for(int x = 1; x < trimmed_raws.Length; x++)
						{
							// Add additional imported features with namespace...
							if(!string.IsNullOrWhiteSpace(trimmed_raws[x]) && !string.IsNullOrEmpty(trimmed_raws[x]))
								features_to_add.Add(found_feature_callback.Invoke(new ImportedFeature(Feature.JoinNamespaces(new string[]{rel_path, trimmed_raws[x]}))));
						}
					}

					return features_to_add;
				}
			}
			return new List<ImportedFeature>();
		}

		private static List<ImportedFeature> get_list_of_dependencies_to_ignore(List<AllOptions> all_options, bool top_level_feature)
		{
			// Entries are collected in the order plain, virtual, then (for top-level features)
			// private and private-virtual.
			List<ImportedFeature> deps = get_list_of_dependencies_matching_flag(all_options, _ignore_aliases, f => f);
			deps.AddRange(get_list_of_dependencies_matching_flag(all_options, _virtual_ignore_aliases, f => { f.IsVirtualImport = true; return f; }));
			if(top_level_feature)
			{
				deps.AddRange(get_list_of_dependencies_matching_flag(all_options, _private_ignore_aliases, f => { f.IsPrivateImport = true; return f; }));
				deps.AddRange(get_list_of_dependencies_matching_flag(all_options, _private_virtual_ignore_aliases, f => { f.IsPrivateImport = true; f.IsVirtualImport = true; return f; }));
			}
			return deps;
		}

		private static List<ImportedFeature> get_list_of_dependencies(List<AllOptions> all_options, bool top_level_feature)
		{
			// Uses the same order and top-level rule as the ignore list above, applied to the
			// import alias families.
			List<ImportedFeature> deps = get_list_of_dependencies_matching_flag(all_options, _import_aliases, f => f);
			deps.AddRange(get_list_of_dependencies_matching_flag(all_options, _virtual_import_aliases, f => { f.IsVirtualImport = true; return f; }));
			if(top_level_feature)
			{
				deps.AddRange(get_list_of_dependencies_matching_flag(all_options, _private_import_aliases, f => { f.IsPrivateImport = true; return f; }));
				deps.AddRange(get_list_of_dependencies_matching_flag(all_options, _private_virtual_import_aliases, f => { f.IsPrivateImport = true; f.IsVirtualImport = true; return f; }));
			}
			return deps;
		}

		public List<FeatureMetaScript> MergeCommonTasks(List<FeatureMetaScript> found_scripts)
		{
			List<FeatureMetaScript> merged = new List<FeatureMetaScript>();
			// Works on a copy so the caller's list is not modified.
			found_scripts = new List<FeatureMetaScript>(found_scripts);
			for(int x = 0; x < found_scripts.Count; x++)
			{
				FeatureMetaScript cur = found_scripts[x];
				// Each script is folded into the next later one with the same name
				// (case-insensitive), so a merged script lands at the last occurrence's position.
				// [a1, b, a2] becomes [b, a1+a2].
				FeatureMetaScript match = FindMatch(cur.TargetName, found_scripts, x + 1);
				if(match != null)
				{
					List<string> append_content = new List<string>();
					append_content.AddRange(cur.Content);
					append_content.AddRange(match.Content);
					// The merged script has the earlier script's name and no source filename or
					// source feature.
					found_scripts[found_scripts.IndexOf(match, x + 1)] = new FeatureMetaScript(cur.TargetName, append_content.ToArray());
					continue;
				}
				merged.Add(cur);
			}
			return merged;
		}

		private FeatureMetaScript FindMatch(string target_name, List<FeatureMetaScript> list, int offset)
		{
			target_name = target_name.ToLower();
			for(;offset < list.Count; offset++)
			{
				FeatureMetaScript script = list[offset];
				if(script.TargetName.ToLower() == target_name) 
					return script;
			}
			return null;
		}
	}
}
