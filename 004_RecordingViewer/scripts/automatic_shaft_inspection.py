#!/usr/bin/env python3
"""Automatic shaft inspection for the viewer's Speed Find (SpeedFind.cs).

Usage: automatic_shaft_inspection.py TIFF_DIR MATCH_TOLERANCE MAX_PIX_THRESHOLD BINARY_CLOSING_THRESHOLD EROSION_ITERATIONS

TIFF_DIR holds the recording's frames as 16-bit TIFFs named 00000.tif, 00001.tif, ... (written by
SpeedFind beside the recording as <name>_tiffs). A turning shaft shows as a region whose pixels
change from frame to frame and whose look comes back (within MATCH_TOLERANCE) after a turn:
- the temporal standard deviation of every pixel, scaled to the largest one, is thresholded at
  MAX_PIX_THRESHOLD;
- the mask is closed with a square whose side is BINARY_CLOSING_THRESHOLD of the shorter image side
  and eroded EROSION_ITERATIONS times (3x3);
- a region is kept when some later frame matches the first frame inside it: mean absolute
  difference, scaled to the region's range, below MATCH_TOLERANCE.
The centroids (x, y) of the kept regions are printed as JSON {"Recording", "Coordinates"} (the
ShaftLocationCollection that SpeedFind reads) and written to <recording folder>/<name>/<name>.json.
"""
import glob
import json
import os
import sys

import cv2
import numpy as np


def load_frames(tiff_dir):
    files = sorted(glob.glob(os.path.join(tiff_dir, "*.tif")))
    frames = [cv2.imread(f, cv2.IMREAD_UNCHANGED) for f in files]
    return np.stack([f.astype(np.float32) for f in frames if f is not None])


def find_shafts(stack, match_tolerance, max_pix_threshold, closing_threshold, erosion_iterations):
    std = stack.std(axis=0)
    if std.max() <= 0:
        return []
    mask = (std / std.max() > max_pix_threshold).astype(np.uint8)

    side = max(3, int(round(closing_threshold * min(mask.shape))))
    mask = cv2.morphologyEx(mask, cv2.MORPH_CLOSE, np.ones((side, side), np.uint8))
    mask = cv2.erode(mask, np.ones((3, 3), np.uint8), iterations=erosion_iterations)

    count, labels, stats, centroids = cv2.connectedComponentsWithStats(mask)
    coords = []
    for label in range(1, count):
        region = labels == label
        values = stack[:, region]
        span = values.max() - values.min()
        if span <= 0:
            continue
        diffs = np.abs(values[1:] - values[0]).mean(axis=1) / span
        if len(diffs) and diffs.min() < match_tolerance:
            coords.append([float(centroids[label][0]), float(centroids[label][1])])
    return coords


def main(argv):
    tiff_dir = os.path.normpath(argv[1])
    match_tolerance, max_pix_threshold, closing_threshold = (float(a) for a in argv[2:5])
    erosion_iterations = int(argv[5])

    coords = find_shafts(load_frames(tiff_dir), match_tolerance, max_pix_threshold, closing_threshold, erosion_iterations)

    name = os.path.basename(tiff_dir)
    if name.endswith("_tiffs"):
        name = name[:-len("_tiffs")]
    result = {"Recording": name, "Coordinates": coords}

    out_dir = os.path.join(os.path.dirname(tiff_dir), name)
    os.makedirs(out_dir, exist_ok=True)
    with open(os.path.join(out_dir, name + ".json"), "w") as f:
        json.dump(result, f)
    print(json.dumps(result))


if __name__ == "__main__":
    main(sys.argv)
