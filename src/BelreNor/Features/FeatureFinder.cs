/*
 * Discovers features on disk through injected path, file, directory and glob abstractions, using
 * one of three conventions: files with a given extension in one folder, meta files matching a
 * naming pattern anywhere under some roots, or one feature per subfolder. Each discovered Feature
 * records in RootDir the root it was found under. GetAListOfPathsToIgnore reads per-root ignore
 * lists and expands them through the path globber, producing the kind of list the other finders
 * accept as paths to ignore. FindFeature then looks up a discovered feature by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SystemInterface.IO;

namespace BelreNor.Features
{
	public class FeatureFinder
	{
		public FeatureFinder(IPath path, IFile file, IDirectory dir, IFileGlobber globber, IPathGlobber path_globber)
		{
			this.path = path;
			this.file = file;
			this.dir = dir;
			this.globber = globber;
			this.path_globber = path_globber;
		}

		public List<string> GetAListOfPathsToIgnore(IEnumerable<string> root_folders)
		{
			// Candidate ignore-file names are checked in this order. Only the first one that
			// exists in a root is read, because the loop breaks after reading it.
			string[] ignore_files = new string[] { "ignore", "ignore.txt", "features.ignore", ".features-ignore", ".features_ignore" };
			List<string> paths_to_ignore = new List<string>();
			foreach(string root in root_folders)
			{
				List<string> path_list = new List<string>();
				foreach(string ignore in ignore_files)
				{
					string file_to_open = path.Combine(root, ignore);
					if(file.Exists(file_to_open))
					{
						string[] lines = file.ReadAllLines(file_to_open);
						foreach(string line in lines)
						{
							string trimmed_line = line.Trim();
							// Each line is trimmed, and blank or whitespace-only lines are
							// dropped.
							if(!string.IsNullOrEmpty(trimmed_line))
								path_list.Add(trimmed_line);
						}
						break;
					}
				}
				// Patterns are resolved relative to their own root. A root without an ignore file
				// contributes whatever the globber returns for an empty pattern array.
				paths_to_ignore.AddRange(path_globber.ResolvePaths(path_list.ToArray(), root));
			}
			return paths_to_ignore;
		}

		public List<Feature> FindByExtensionConvention(string path, string feature_file_extension)
		{
			if(string.IsNullOrEmpty(path))
				throw new ArgumentNullException("path");
			if(string.IsNullOrEmpty(feature_file_extension))
				throw new ArgumentNullException("feature_file_extension");

			List<Feature> features = new List<Feature>();
			// Ensure all types begin with a period...
			feature_file_extension = "." + feature_file_extension.TrimStart(new char[]{'.'});
			// A missing folder yields an empty list rather than an exception.
			if(dir.Exists(path))
			{
				string[] files = dir.GetFiles(path, "*" + feature_file_extension);
				foreach(string file in files)
				{
					string feature_name = this.path.GetFileNameWithoutExtension(file);
					// The feature name is the bare file name. The second slot, which
					// FindByFolderConvention fills with a C or meta file, is left empty here.
					Feature feature = new Feature(feature_name, string.Empty, file);
                    feature.RootDir = path;
					features.Add(feature);
				}
			}

			return features;
		}
		
		public List<Feature> FindByNamingConvention(IEnumerable<string> paths, string naming_convention_hint, IEnumerable<string> paths_to_ignore = null)
		{
			if(paths == null)
				throw new ArgumentNullException("paths");
			if(string.IsNullOrEmpty(naming_convention_hint))
				throw new ArgumentNullException("naming_convention_hint");
			if(paths_to_ignore == null)
				paths_to_ignore = new string[]{};

			List<Feature> features = new List<Feature>();

			// Reduces the hint to the text that marks a meta file name. For example, "*_meta.c"
			// trims to "_meta.c" and then to "_meta".
			string meta_file_hint = this.path.GetFileNameWithoutExtension(naming_convention_hint.Trim(new char[]{'*'}));

			foreach(string root_folder in paths)
			{
				if(string.IsNullOrEmpty(root_folder) || !dir.Exists(root_folder))
					continue;

				// This is an exact string match on the root folder only; files in subfolders of a
				// non-ignored root are never filtered.
				if(paths_to_ignore.Contains(root_folder))
				{
					continue;
				}

				string[] meta_files_found = dir.GetFiles(root_folder, naming_convention_hint, System.IO.SearchOption.AllDirectories);
				foreach(string meta_script_file in meta_files_found)
				{
					// Removes the root text, strips leading separators and normalises to '/', so
					// "root\gfx\render_meta.c" becomes "gfx/render_meta.c".
					string rel_path = meta_script_file.Replace(root_folder, string.Empty).TrimStart(new char[] { '/', '\\' }).Replace('\\', '/');
					string meta_folder = this.path.GetDirectoryName(rel_path);
					string filename_without_ext = this.path.GetFileNameWithoutExtension(meta_script_file);
					// Continuing the example, "render_meta" minus "_meta" is "render", giving
					// "gfx/render". A meta file directly in the root gives "/render", which the
					// next line trims to "render".
					string target_file_by_feature_convention = (meta_folder + "/" + filename_without_ext.Replace(meta_file_hint, "").Trim()).Replace('\\', '/');
                    target_file_by_feature_convention = target_file_by_feature_convention.TrimStart(new char[] { '/' });

                    // The name is empty when the file name is only the hint (e.g. "_meta.c" in the
                    // root), and such files are skipped.
                    if (!string.IsNullOrEmpty(target_file_by_feature_convention))
                    {
                        Feature possible_feature = new Feature(target_file_by_feature_convention, meta_script_file);
                        possible_feature.RootDir = root_folder;
                        features.Add(possible_feature);
                    }
				}
			}
			return features;
		}

		public List<Feature> FindByFolderConvention(IEnumerable<string> root_folders,
             string default_meta_file_name, string feature_file_extension, IEnumerable<string> folders_to_ignore = null)
		{
			if(root_folders == null)
				throw new ArgumentNullException("root");
            if(string.IsNullOrEmpty(default_meta_file_name))
                throw new ArgumentNullException("default_meta_file_name");
            if(string.IsNullOrEmpty(feature_file_extension))
                throw new ArgumentNullException("feature_file_extension");

			List<Feature> discovered_features = new List<Feature>();

			foreach(string root_folder in root_folders)
			{
				if(!dir.Exists(root_folder))
					continue;

				// A null ignore list becomes empty so that Contains below can be called.
				if(folders_to_ignore == null)
					folders_to_ignore = new string[]{};

				// Ensure all types begin with a period...
				feature_file_extension = "." + feature_file_extension.TrimStart(new char[]{'.'});

				// Get every folder...
				string[] folders = dir.GetDirectories(root_folder, "*", System.IO.SearchOption.AllDirectories);
				foreach(string sub_folder in folders)
				{
					// The test is on the folder's own name, so "_private" is skipped while its
					// non-underscored subfolders are still visited on their own.
					if(path.GetFileName(sub_folder).StartsWith("_") || path.GetFileName(sub_folder).EndsWith("_"))
						continue;

                    // This is an exact match on the full subfolder path, not a prefix match.
                    if(folders_to_ignore.Contains(sub_folder))
                    {
						continue;
					}

					string[] files_found = dir.GetFiles(sub_folder);
					string[] c_files = globber.ResolveFiles(files_found, "*.c", sub_folder, true);
                    string feature_name = path.GetFileNameWithoutExtension(sub_folder);
                    // The feature name is the parent path relative to the root plus the folder
                    // name. For root "src" and folder "src/gfx/render": "src/gfx" becomes "/gfx",
                    // then "gfx", and the name is "gfx/render".
                    string feature_rel_path = path.GetDirectoryName(sub_folder).Replace(root_folder, string.Empty).Replace('\\', '/').Trim(new char[]{'/'});
                    string feature_name_transl = (feature_rel_path + "/" + feature_name).Trim(new char[]{'/'});

                    string c_file_or_meta_file = string.Empty;
                    string feature_file = string.Empty;

                    // A single file is taken as the C file if it ends in ".c", or as the feature
                    // file if it has the feature extension. Any other lone file leaves the folder
                    // without a feature.
                    if(files_found.Length == 1)
                    {
                        // Probably a typical 'features.c' file, I guess...
                        string file_rel_path = files_found[0];
                        string file_ext = path.GetExtension(file_rel_path);
                        if(file_ext == ".c")
                            c_file_or_meta_file = file_rel_path;
                        else if(file_ext == feature_file_extension)
                            feature_file = file_rel_path;
                    }
                    else if(files_found.Length > 1)
                    {
                        // Is it a asset file?
                        string[] result = globber.ResolveFiles(files_found, "*" + feature_file_extension, sub_folder, true);
                        // Order of precedence: exactly one feature-extension file; else exactly
                        // one .c file; else exactly one file matching the default meta name; else
                        // a .c file named after the folder. Two or more matches at a step fall
                        // through to the next step.
                        if(result.Length == 1)
                            feature_file = result[0];
                        else if(c_files.Length == 1)
                            c_file_or_meta_file = c_files[0];
                        else
                        {
                            // IS there a meta file?
                            result = globber.ResolveFiles(files_found, default_meta_file_name, sub_folder, true);
                            if(result.Length == 1)
                            {
                                c_file_or_meta_file = result[0];
                            }
                            else
                            {
                                // We still haven't found it... try harder...
                                string folder_name = path.GetFileNameWithoutExtension(sub_folder);
                                result = globber.ResolveFiles(files_found, "*\\" + folder_name + ".c", sub_folder, true);
                                if(result.Length == 1)
                                {
                                    string found = result[0];
                                    // No false positives please.
                                    if(path.GetFileNameWithoutExtension(found) == folder_name)
                                        c_file_or_meta_file = found;
                                }
                            }
                        }
                    }

                    // Folders with neither a C/meta file nor a feature file are not features.
                    if(string.IsNullOrEmpty(c_file_or_meta_file) && string.IsNullOrEmpty(feature_file))
					    continue;

					Feature found_feature = new Feature(feature_name_transl, c_file_or_meta_file, feature_file);
                    found_feature.RootDir = root_folder;
					discovered_features.Add(found_feature);
				}
			}

			return discovered_features;
		}

		private SystemInterface.IO.IPath path;
		private SystemInterface.IO.IFile file;
		private SystemInterface.IO.IDirectory dir;
		private IFileGlobber globber;
		private IPathGlobber path_globber;

		public static Feature FindFeature(List<Feature> features, string name)
		{
			// A null list or empty name returns null. Otherwise this returns the first feature
			// whose name matches case-sensitively, or null.
			if(features != null && !string.IsNullOrEmpty(name))
				return features.Find(f => f.Name == name);
			return null;
		}
	}
}
