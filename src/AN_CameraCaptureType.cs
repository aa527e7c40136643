/*
 * Names the two camera capture modes: a small thumbnail or a full-size photo.
 */
using UnityEngine;

public enum AN_CameraCaptureType  {
	Thumbnail = 0x0,
	FullSizePhoto = 0x1,
}
