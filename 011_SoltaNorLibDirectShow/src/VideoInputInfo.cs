/*
 * Identifies a video capture device by its path and name, so that it can be stored, compared and
 * later turned into a live DirectShow filter. The static methods enumerate the video input
 * category to build instances. GetDevice enumerates that category again to find the matching
 * moniker and bind it.
 */
using System;
using System.Collections.Generic;
using DirectShowLib;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SoltaNor.Lib.DirectShow {
	public struct VideoInputInfo {
        private readonly string path;
        private readonly string name;

        /// <summary>
        /// Copies only the path and name, so the DsDevice itself is not kept.
        /// </summary>
        public VideoInputInfo(DsDevice device) {
            this.path = device.DevicePath;
            this.name = device.Name;
        }

        public string Path {
            get { return path; }
        }

        public string Name {
            get { return name; }
        }

        public IBaseFilter GetDevice() {
            object device = null;

            Guid id = typeof(IBaseFilter).GUID;

            // Matches on both path and name and binds the first hit. If nothing matches, the loop
            // ends and an exception is thrown.
            foreach (DsDevice d in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice)) {
                if (d.DevicePath == path && d.Name == name) {
                    // Asks the device moniker for the IBaseFilter interface by its GUID, which
                    // creates the filter object.
                    d.Mon.BindToObject(null, null, ref id, out device);
                    return (IBaseFilter)device;
                }
            }
            throw new InvalidOperationException("Gerät nicht gefunden.");
        }

        #region Overrides

        /// <summary>
        /// Compares the path only, so two values with the same path but different names are equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj.GetType() != typeof(VideoInputInfo)) {
                return false;
            }
            VideoInputInfo other = (VideoInputInfo)obj;

            bool b = true;
            // A null path equals only another null path, as in a default value.
            if (path == null) {
                b = other.path == null;
            } else {
                b = path.Equals(other.path);
            }            
            return b;
        }

        public override int GetHashCode() {
            return name.GetHashCode() ^ path.GetHashCode();
        }

        public override string ToString() {
            return name;
        }

        #endregion

        #region Static

        /// <summary>
        /// Returns a snapshot of the devices present at call time, or an empty array if there are
        /// none.
        /// </summary>
        public static VideoInputInfo[] GetAllVideoInputs() {
            List<VideoInputInfo> list = new List<VideoInputInfo>();
            foreach (DsDevice d in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice)) {
                list.Add(new VideoInputInfo(d));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns the first device whose name matches exactly, so duplicate names resolve to the
        /// earliest enumerated device.
        /// </summary>
        public static VideoInputInfo GetVideoInput(string name) {
            foreach (DsDevice d in DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice)) {
                if (d.Name == name) {
                    return new VideoInputInfo(d);
                }
            }
            throw new ArgumentException("Gerät nicht gefunden.", "name");
		}

		#endregion
	}
}
