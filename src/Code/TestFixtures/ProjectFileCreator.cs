/*
 * Writes a project description as XML-style lines: an opening ProjectInfo tag, the name, optional
 * lists of tool paths, platforms and variants, the targets, and then the closing tag. All lines
 * are gathered in memory and written in one WriteAllLines call through the injected IFile.
 * ProjectInfo and TargetInfo are the data holders it reads, and both define value equality. Target
 * checks run while lines are built, so a bad target throws before anything is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SystemInterface.IO;

namespace BelreNor.TestFixtures
{
	public class ProjectFileCreator
	{
        IFile _file;
		
		public ProjectFileCreator(IFile file)
		{
            _file = file;
		}

		public void CreateProjectFile(string fileName, ProjectInfo projectInfo)
		{
			if(string.IsNullOrEmpty(fileName))
				throw new ArgumentException("fileName passed null.");

			if(projectInfo == null)
				throw new ArgumentException("projectInfo passed null.");

			List<string> fileContents = new List<string>();
			
			CreateHeader(fileContents);
			AppendProjectProperties(projectInfo, fileContents);
            AppendTargets(projectInfo,fileContents);
            CreateFooter(fileContents);

            _file.WriteAllLines(fileName, fileContents.ToArray());
		}

		static private void CreateFooter(List<string> fileContents)
		{
			fileContents.Add("</ProjectInfo>");
		}

		static private void CreateHeader(List<string> fileContents)
		{
			fileContents.Add("<ProjectInfo>");
		}

		static private void AppendProjectProperties(ProjectInfo projectInfo, List<string> fileContents)
		{
			fileContents.Add("  <Name>" + projectInfo.Name + "</Name>");

			// A null or empty list omits its whole element, so a project with no platforms has no
			// Platforms tag at all.
			if (projectInfo.PossibleToolPaths != null && projectInfo.PossibleToolPaths.Length != 0)
			{
				fileContents.Add("  <PossibleToolPaths>");

				foreach (string path in projectInfo.PossibleToolPaths)
					fileContents.Add("    <string>" + path + "</string>");

				fileContents.Add("  </PossibleToolPaths>");
			}

			if (projectInfo.Platforms != null && projectInfo.Platforms.Length != 0)
			{
				fileContents.Add("  <Platforms>");

				foreach (string platform in projectInfo.Platforms)
					fileContents.Add("    <string>" + platform + "</string>");

				fileContents.Add("  </Platforms>");
			}

			if (projectInfo.Variants != null && projectInfo.Variants.Length != 0)
			{
				fileContents.Add("  <Variants>");

				foreach (string variant in projectInfo.Variants)
					fileContents.Add("    <string>" + variant + "</string>");

				fileContents.Add("  </Variants>");
			}
		}

		static private void AppendTargets(ProjectInfo projectInfo, List<string> fileContents)
		{
			if (projectInfo.Targets != null && projectInfo.Targets.Length != 0)
			{
				fileContents.Add("  <Targets>");

				foreach (var target in projectInfo.Targets)
				{
					// Null, empty and whitespace-only paths each throw, naming the target.
					if(string.IsNullOrEmpty(target.TestsRootPath) || string.IsNullOrWhiteSpace(target.TestsRootPath))
						throw new ArgumentException("TestsRootPath for '" + target.Name + "' not provided.");

					// CPUMake is required only when CPU is set; a target with no CPU may leave
					// CPUMake empty.
					if(!string.IsNullOrEmpty(target.CPU))
						if(string.IsNullOrEmpty(target.CPUMake) || string.IsNullOrWhiteSpace(target.CPUMake))
							throw new ArgumentException("CPUMake for '" + target.Name + "' not provided.");

					AppendTargetProperties(fileContents,target);
				}

				fileContents.Add("  </Targets>");
			}
		}

		private static void AppendTargetProperties (List<string> fileContents,TargetInfo target)
		{
			fileContents.Add("    <TargetInfo>");
			fileContents.Add("      <Name>" + target.Name + "</Name>");
			fileContents.Add("      <Variant>" + target.Variant + "</Variant>");
			fileContents.Add("      <Platform>" + target.Platform + "</Platform>");
			// The path is written after the literal $(ProjectFileRoot) text, so "/tests" becomes
			// "$(ProjectFileRoot)/tests".
			fileContents.Add("      <TestsRootPath>$(ProjectFileRoot)" + target.TestsRootPath + "</TestsRootPath>");
			// Null strings concatenate as empty text, so a missing CPU or CPUMake still writes an
			// empty element.
			fileContents.Add("      <CPU>" + target.CPU + "</CPU>");
			fileContents.Add("      <CPUMake>" + target.CPUMake + "</CPUMake>");

			// Frequency is left out when zero, while both timeout periods are always written, zero
			// included.
			if(target.Frequency != 0)
				fileContents.Add("      <Frequency>" + target.Frequency.ToString() + "</Frequency>");

			fileContents.Add("      <GhostTimeoutPeriod>" + target.GhostTimeoutPeriod.ToString() + "</GhostTimeoutPeriod>");
			fileContents.Add("      <SimulatorTimeoutPeriod>" + target.SimulatorTimeoutPeriod.ToString() + "</SimulatorTimeoutPeriod>");
			fileContents.Add("    </TargetInfo>");
		}
	}

	public class ProjectInfo
	{
		public ProjectInfo()
		{
			Name = string.Empty;
			// Arrays start empty rather than null, so Equals can read their lengths and the writer
			// simply skips their elements.
			PossibleToolPaths = new string [0];
			Variants = new string[0];
			Platforms = new string[0];
			Targets = new TargetInfo[0];
		}

		public string Name { get; set; }
		public string[] PossibleToolPaths { get; set; }
		public string[] Variants { get; set; }
		public string[] Platforms { get; set; }
		public TargetInfo[] Targets { get; set; }
	
        /// <summary>
        /// Compares Name, Variants element by element, Platforms in order, and Targets in order
        /// through TargetInfo.Equals; PossibleToolPaths takes no part.
        /// </summary>
        public override bool Equals (object obj)
        {
            ProjectInfo other = obj as ProjectInfo;
            
            if (other == null)
                return false;
            
            else if (this.Name == other.Name && this.Variants.Length == other.Variants.Length
                && this.Platforms.SequenceEqual(other.Platforms) && this.Targets.SequenceEqual(other.Targets))
            {
                 for (int i = 0; i < this.Variants.Length; ++i)
                {
                    if (this.Variants[i].Equals(other.Variants[i]))
                        continue;
                    
                    else return false;
                }
                
                  return true;
            }
			
			else return false;
        }

        /// <summary>
        /// Hashes only Name and the variant count, both of which Equals compares, so equal
        /// instances hash alike.
        /// </summary>
        public override int GetHashCode() { return HashCode.Combine(Name, Variants.Length); }
    }

	public class TargetInfo
	{
		public string Name { get; set; }
		public string Variant { get; set; }
		public string Platform { get; set; }
		public string TestsRootPath { get; set; }
		public string CPU { get; set; }
		public string CPUMake { get; set; }
		public int Frequency { get; set; }
		public int GhostTimeoutPeriod { get; set; }
		public int SimulatorTimeoutPeriod { get; set; }

		/// <summary>
		/// Equal only when all nine properties match; strings compare by value.
		/// </summary>
		public override bool Equals (object obj)
		{
			var other = obj as TargetInfo;

			if(other == null)
				return false;

			else if (this.Name == other.Name 
			         && this.Variant == other.Variant 
			         && this.Platform == other.Platform 
			         && this.CPU == other.CPU 
			         && this.CPUMake == other.CPUMake 
			         && this.TestsRootPath == other.TestsRootPath 
			         && this.GhostTimeoutPeriod == other.GhostTimeoutPeriod 
			         && this.Frequency == other.Frequency 
			         && this.SimulatorTimeoutPeriod == other.SimulatorTimeoutPeriod)
				return true;
		    else return false;
		}

		/// <summary>
		/// Name and CPU are both compared in Equals, so equal targets share a hash.
		/// </summary>
		public override int GetHashCode() { return HashCode.Combine(Name, CPU); }
	}
}
