"""Fill the S3 stub (moto_server) with sample content. Usage: upload.py ENDPOINT_URL"""
import io, os, sys, zipfile
import boto3

HERE = os.path.dirname(os.path.abspath(__file__))
s3 = boto3.client("s3", endpoint_url=sys.argv[1], region_name="ap-northeast-1",
                  aws_access_key_id="test", aws_secret_access_key="test")
BUCKET = "bcomu"
try:
    s3.create_bucket(Bucket=BUCKET,
                     CreateBucketConfiguration={"LocationConstraint": "ap-northeast-1"})
except (s3.exceptions.BucketAlreadyOwnedByYou, s3.exceptions.BucketAlreadyExists):
    pass


def put(key, body):
    s3.put_object(Bucket=BUCKET, Key=key, Body=body)
    print("uploaded", key)


def make_zip(files):  # files: {name: bytes}
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, "w", zipfile.ZIP_DEFLATED) as z:
        for name, data in files.items():
            z.writestr(name, data)
    return buf.getvalue()


def read(*parts):
    with open(os.path.join(HERE, *parts), "rb") as f:
        return f.read()


# Firmware packages: dfu/<Model>/<Version>/<Model>_<Version>_<lang>.zip
RELEASES = {"SB6X": ["V5.3", "V5.4", "T5.5"], "ONE": ["V1.0", "V1.1"],
            "SB6XR": ["V1.1", "V1.2"], "SX1": ["V1.0", "V1.1"]}
for model, versions in RELEASES.items():
    chips = "A" if model == "ONE" else "AB"  # ONE is single-chip
    for ver in versions:
        files = {f"{model}_{ver}_{c}.dfu": f"firmware {model} {ver} chip {c}\n".encode()
                 for c in chips}
        for lang in ("ja", "en"):
            put(f"dfu/{model}/{ver}/{model}_{ver}_{lang}.zip", make_zip(files))

# Release notes and help pages
for key, stem in (("releasenote/releasenote.zip", "releasenote"), ("help/help.zip", "help")):
    put(key, make_zip({f"{stem}_{l}.html": read("pages", f"{stem}_{l}.html") for l in ("ja", "en")}))

# Update rules and placeholder installers
put("utility/UpdateJudgment.csv", read("bucket", "utility", "UpdateJudgment.csv"))
for name in ("SB_Setting_Tool_Setup.exe", "MicrosoftEdgeWebview2Setup.exe"):
    put(f"utility/{name}", f"placeholder installer {name} (stub, never run)\n".encode())
