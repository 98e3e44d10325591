/*
 * Draws a laser between two points with a particle strip and a shader material, plus hit and flash
 * particle effects at the far end. Awake caches the particle system, its material and the child
 * particle systems of both effects, so the setters do nothing useful before Awake has run.
 * SetStartPoint should come before SetEndPoint, because the end point's distance and direction are
 * measured from the current transform position. DisablePrepare freezes the end point, stops the
 * end effects and lets Update raise the material's dissolve value over time.
 */
using UnityEngine;
using Game.BattleTable;
using UI;

namespace Game.Animations
{
    public class ToonLaser : MonoBehaviour {
        public bool startDissovle {
            get {
                return _startDissovle;
            }
        }

        public GameObject hitEffect;
        public GameObject flashEffect;

        public Vector3 launchOffset;
        public Vector3 hitOffset;
        public float hitDirectionOffset;
        public float laserScale = 1f;
        public Color laserColor = new Vector4(1, 1, 1, 1);
        public float maxLength;

        private ParticleSystem laserPS;
        private ParticleSystem[] Flash;
        private ParticleSystem[] Hit;
        private Material laserMat;

        private int particleCount;
        private ParticleSystem.Particle[] particles;
        private Vector3[] particlesPositions;

        private float dissovleTimer = 0;
        private bool _startDissovle;

        /// <summary>
        /// Moves the laser object itself to the start, shifted by launchOffset, and passes the same
        /// point to the shader.
        /// </summary>
        public void SetStartPoint(Vector3 position) {
            if (laserMat==null) {
                return;
            }
            position= position + launchOffset;
            this.transform.position = position;
            laserMat.SetVector("_StartPoint", position);
        }
        public void SetEndPoint(Vector3 position) {
            // Ignored once dissolving has begun, so the laser keeps its last length.
            if (laserMat==null || laserPS==null || _startDissovle) {
                return;
            }
            position= position + hitOffset;
            float distance = Vector3.Distance(this.transform.position, position);
            var dir = (position - this.transform.position).normalized;
            this.transform.forward=dir;
            // Rounds up to the number of segments of length 2*laserScale needed to cover the
            // distance: distance 4.4 with scale 1 gives 2.2, which rounds to 2, and since 2 < 2.2
            // the count becomes 3.
            particleCount = Mathf.RoundToInt(distance / (2*laserScale));            
            if(particleCount < distance / (2*laserScale)){            
                particleCount++;
            }
            particlesPositions = new Vector3[particleCount];
            AddParticles();

            laserMat.SetFloat("_Distance", distance);
            laserMat.SetVector("_EndPoint", position);

            // Once Awake has run, Hit is an array, so the end effects follow the end point; the
            // hit effect sits past the end by hitDirectionOffset along the beam and faces back at
            // it, and only stopped systems are restarted so running ones are not interrupted.
            if (Hit != null) {                
                hitEffect.transform.position = position + dir * hitDirectionOffset;
                hitEffect.transform.LookAt(position);
                foreach (var ps in Hit) {
                    if (!ps.isPlaying) {
                        ps.Play();
                    }
                }
                foreach (var ps in Flash) {
                    if (!ps.isPlaying) {
                        ps.Play();
                    }
                }
            }
        }
        public void DisablePrepare(){
            // Clearing the parent keeps the world position, so the laser stays in place while it
            // dissolves even if the former parent moves.
            transform.parent=null;                
            dissovleTimer = 0;
            _startDissovle = true;

            if(Flash!=null && Hit!=null){
                foreach (var ps in Hit) {
                    if (ps.isPlaying) {
                        ps.Stop();
                    }
                }
                foreach (var ps in Flash) {
                    if (ps.isPlaying) {
                        ps.Stop();
                    }
                }
            }
        }
        
        protected void Awake() {            
            laserPS = GetComponent<ParticleSystem>();
            laserMat = GetComponent<ParticleSystemRenderer>().material;            
            Flash = flashEffect.GetComponentsInChildren<ParticleSystem>();
            Hit = hitEffect.GetComponentsInChildren<ParticleSystem>();
            laserMat.SetFloat("_Scale", laserScale);
        }

        protected void Update() {
            if (_startDissovle) {
                dissovleTimer += Time.deltaTime;
                // The dissolve value grows at 5 per second, so 0.2 s after DisablePrepare it
                // reaches 1; nothing here clamps it.
                laserMat.SetFloat("_Dissolve", dissovleTimer * 5);
            }
        }

        private void AddParticles() {
            particles = new ParticleSystem.Particle[particleCount];
            for (int i = 0; i < particleCount; i++) {
                // Segments sit along the z axis at multiples of 2*laserScale, each 2*laserScale
                // long and almost zero wide, so they tile the beam end to end.
                particlesPositions[i] = new Vector3(0f, 0f, 0f) + new Vector3(0f, 0f, i * 2 * laserScale);
                particles[i].position = particlesPositions[i];
                particles[i].startSize3D = new Vector3(0.001f, 0.001f, 2 * laserScale);
                particles[i].startColor = laserColor;
            }
            // Replaces all live particles with the newly built set.
            laserPS.SetParticles(particles, particles.Length);
        }
    }
}
