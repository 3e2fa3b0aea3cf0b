/*
 * Holds one captured frame, either as a raw byte buffer or as an Image, stamped with the local
 * time of creation. Each constructor rejects null or empty input and sets the other representation
 * to null.
 */
using System;

using System.Drawing;

namespace ModalAnalysis.CameraSupport {
	public class ModalRawFrame {
		public DateTime Created;
		public byte[] Data;
		public Image Image;

		public ModalRawFrame(byte[] data) {
			if (data == null || data.Length == 0) {
				throw new ArgumentException("ModalRawFrame - invalid data");
			} else {
				Data = data;
				Created = DateTime.Now;
				Image = null;
			}
		}

		public ModalRawFrame(Image image) {
			if (image == null) {
				throw new ArgumentException("ModalRawFrame - invalid image");
			} else {


				Image = image;
				Created = DateTime.Now;
				Data = null;
			}
		}
	}// class ModalRawFrame
}
