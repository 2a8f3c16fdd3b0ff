/*
 * Holds a memory usage record with derived percentages, and a dependency walker that splits the
 * first line of a dependency listing into the file paths that follow its ".p1:" marker.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelreNor.Transformers
{
    public struct ToolMemoryConsumptionInfo
    {
        public int ProgramMemoryTotal { get; set; }
        public int ProgramMemoryConsumed { get; set; }
        /// <summary>
        /// Percent is consumed over total times 100, so 300 of 1200 gives 25; a zero total yields 0
        /// instead of dividing by zero.
        /// </summary>
        public float ProgramMemoryPercentConsumed { get { return ProgramMemoryTotal == 0 ? 0.0f : (float)ProgramMemoryConsumed / (float)ProgramMemoryTotal * 100; } }
        
        public int DataMemoryTotal { get; set; }
        public int DataMemoryConsumed { get; set; }
        public float DataMemoryPercentConsumed { get { return DataMemoryTotal == 0 ? 0.0f : (float)DataMemoryConsumed / (float)DataMemoryTotal * 100; } }
	}
    
    public class xC8DependencyWalker : DependencyWalkerBase   
        {
            public xC8DependencyWalker(SystemInterface.IO.IFile file) : base(file)         
            {
            }
            
            protected override string[] TransformFileContents(string[] fileContents)
            {
                List<string> files_and_their_size = new List<string>();
                string[] split_contents;
                
                string buffer = fileContents[0];
                
                // Only fileContents[0] is read; if the marker is missing, IndexOf gives -1 and the
                // text from the fourth character on is used.
                int index = buffer.IndexOf(".p1:");
                index += 4;
                buffer = buffer.Substring(index);
                
                buffer = buffer.Trim(); 
                
                split_contents = buffer.Split(new char[]{ ':' } );
                
                // With no colon after the marker, the result is empty.
                if (split_contents.Length <= 1)
                    return files_and_their_size.ToArray();
                
                // Pieces are split at every colon; the last character of each piece starts the
                // next item, and all but the final piece lose that character. For "C:\a.h D:\b.h"
                // the pieces are "C", "\a.h D" and "\b.h", giving "C:\a.h" and "D:\b.h".
                char current = split_contents[0].Last();
                
                for (int i = 1; i < split_contents.Length; ++i)
                {
                    string item;
                    
                    if (i == split_contents.Length - 1)
                    {
                        item = current.ToString() + ":" + split_contents[i];
                    }
                    else
                    {
                        item = current.ToString() + ":" + split_contents[i].Remove(split_contents[i].Length - 1);                            
                    }
                        
                    files_and_their_size.Add(item.Trim());

                    current = split_contents[i].Last();
                                    
                }
                
                return files_and_their_size.ToArray();
            }
        }     
}
