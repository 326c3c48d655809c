/*
 * Route header and body record; CourseData is a list that is null in a default-initialized
 * RouteData.
 */
using System.Collections.Generic;

namespace SyraZo.Native
{
    public struct RouteData
    {
        public int FileformatVersion;
        public int StartPointFlag;
        public int EndPointFlag;
        public int TransitPointCount;
        public int NodeCount;
        public string CourseName;
        public System.DateTime Date;
        public List<string> CourseData;
    }
}
