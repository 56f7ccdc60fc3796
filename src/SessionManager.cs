/*
 * Runs the serve loop and mirrors its values into the UI through property setters. StartGame
 * resets lives, coins, serves and bottles, then calls StartNewServe. StartNewServe picks a target
 * drink, fill level and required percentage, and restarts two coroutines: one counts the timer
 * down and the other raises the target percentage. Update recomputes AffinityPercentage from the
 * mug's liquid each frame. Serve scores the result, either adding a serve and coins or taking a
 * life, then ends the game or starts the next serve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class SessionManager : MonoBehaviour
{
    public static SessionManager instance;

    public int timerAmount = 60;

    public float startTargetPercentage = 30;
    public float maxTargetPercentage = 90;
    public float targetPercentageIncreaseTimeRate = 0.1f;
    public float targetPercentageIncreaseOverTimeAmount = 1;
    public int targetPercentageIncreaseServesRate = 1;
    public int targetPercentageIncreaseServesAmount = 1;

    private GameStates _gameState;
    private int _lives = 3;
    private int _coinAmount;
    private float _affinityPercentage;
    private float _levelAmount;
    private float _targetLevelAmount;
    private float _targetPercentage;
    private int _servesAmount;
    private int _currentTimerAmount;
    private TargetDrink _targetDrink;

    public TargetDrink[] availableDrinks;

    [SerializeField] private UnityEvent onServe;
    [SerializeField] private UnityEvent OnStartGame;
    [SerializeField] private UnityEvent OnGameOver;
    [SerializeField] private UnityEvent onNextServe;
    [SerializeField] private UnityEvent onDiscard;
    [SerializeField] private UnityEvent onSuccessServe;
    [SerializeField] private UnityEvent onFailedServe;

    public TMP_Text livesText;
    public Bottle[] bottles;

    public TMP_Text coinText;
    public TMP_Text affinityPercentageText;
    public Slider affinityPercentageSlider;
    public TMP_Text targetPercentgeText;
    public Slider targetPercentageSlider;

    public TMP_Text servesText;
    public TMP_Text servesGameOverText;
    public TMP_Text timerText;
    public TMP_Text drinkCostText;
    public TMP_Text drinkNameText;
    public GameObject targetDrinkObject;
    public GameObject mug;

    private LiquidAbsorption liquidAbsorption;
    private LiquidVolumeAnimator liquidVolumeAnimator;

    private void Awake()
    {
        // The first instance wins; any later one destroys its whole GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public GameStates GameState { get { return _gameState; } set { _gameState = value; } }

    public int Lives 
    { 
        get 
        { 
            return _lives; 
        } 
        set 
        { 
            _lives = value;
            if(livesText != null)
            {
                livesText.text = value.ToString();
            }
        } 
    }

    public int CoinAmount
    {
        get
        {
            return _coinAmount;
        }
        set
        {
            _coinAmount = value;
            if(coinText != null)
            {
                coinText.text = value.ToString();
            }
        }
    }

    public float AffinityPercentage 
    { 
        get 
        { 
            return _affinityPercentage; 
        }
        set
        {
            // Capped at 100 and rounded to a whole number, with no lower bound. The slider takes
            // the value as a 0 to 1 fraction.
            _affinityPercentage = Mathf.Round(Mathf.Min(value, 100));
            if(affinityPercentageSlider != null)
            {
                affinityPercentageSlider.value = _affinityPercentage / 100;
            }
            if(affinityPercentageText != null)
            {
                affinityPercentageText.text = _affinityPercentage.ToString() + "%";
            }
        }
    }

    public float LevelAmount
    {
        get
        {
            return _levelAmount;
        }
        set
        {
            _levelAmount = value;
        }
    }

    public float TargetLevelAmount
    {
        get
        {
            return _targetLevelAmount;
        }
        set
        {
            _targetLevelAmount = value;
        }
    }

        public float TargetPercentage
    {
        get
        {
            return _targetPercentage;
        }
        set
        {
            // Capped at maxTargetPercentage and rounded, so each += step must be at least 0.5 to
            // change the value: 30 + 0.4 rounds back to 30.
            _targetPercentage = Mathf.Round(Mathf.Min(value, maxTargetPercentage));
            if(targetPercentgeText != null)
            {
                targetPercentgeText.text = _targetPercentage.ToString() + "%";
            }
            if(targetPercentageSlider != null)
            {
                targetPercentageSlider.value = _targetPercentage / 100;
            }
        }
    }

    public int ServesAmount
    {
        get
        {
            return _servesAmount;
        }
        set
        {
            _servesAmount = value;
            if(servesText != null)
            {
                servesText.text = value.ToString();
            }
            if(servesGameOverText != null)
            {
                servesGameOverText.text = value.ToString();
            }
        }
    }

    public int CurrentTimerAmount
    {
        get
        {
            return _currentTimerAmount;
        }
        set
        {
            _currentTimerAmount = value;
            if(timerText != null)
            {
                timerText.text = value.ToString();
            }
        }
    }

    public TargetDrink TargetDrink
    {
        get
        {
            return _targetDrink;
        }
        set
        {
            // Shows the drink on targetDrinkObject: its colour, TargetLevelAmount as the displayed
            // level, its cost and its name. TargetLevelAmount must already be set, as
            // StartNewServe does. A null value clears the level, cost and name but leaves the
            // colour.
            _targetDrink = value;
            if(targetDrinkObject != null)
            {
                BottleSmash b = targetDrinkObject.GetComponent<BottleSmash>();
                if(b != null && value != null)
                {
                    b.color = value.targetDinkColor;
                }

                LiquidVolumeAnimator targetDrinkLVA = targetDrinkObject.GetComponentInChildren<LiquidVolumeAnimator>();
                if(targetDrinkLVA != null)
                {
                    if(value == null)
                    {
                        targetDrinkLVA.level = 0;
                    }
                    else
                    {
                        targetDrinkLVA.level = TargetLevelAmount;
                    }
                }

                if(drinkCostText != null)
                {
                    if(value == null)
                    {
                        drinkCostText.text = "0";
                    }
                    else
                    {
                        drinkCostText.text = value.cost.ToString();
                    }
                }

                if(drinkNameText != null)
                {
                    if(value == null)
                    {
                        drinkNameText.text = "";
                    }
                    else
                    {
                        drinkNameText.text = value.targetDrinkName;
                    }
                }
            }

        }
    }

    void Start()
    {
        liquidAbsorption = mug.GetComponentInChildren<LiquidAbsorption>();
        liquidVolumeAnimator = mug.GetComponentInChildren<LiquidVolumeAnimator>();
    }

    void Update()
    {
        // The mug's liquid components are looked up again each frame until both are found.
        if(liquidAbsorption == null || liquidVolumeAnimator == null)
        {
            liquidAbsorption = mug.GetComponentInChildren<LiquidAbsorption>();
            liquidVolumeAnimator = mug.GetComponentInChildren<LiquidVolumeAnimator>();
        }

        if(liquidAbsorption == null || liquidVolumeAnimator == null) return;

        // LevelAmount mirrors the mug level every frame, and Serve reads it to compute coins.
        LevelAmount = liquidVolumeAnimator.level;

        if (TargetDrink == null)
        {
            AffinityPercentage = 0;
            return;
        }

        // Below 0.1 the mug counts as empty and affinity is forced to 0.
        if (LevelAmount < 0.1f)
        {
            AffinityPercentage = 0;
            return;
        }

        // The result of ColorPerception.GetPerceptualDifference between the mug's liquid colour
        // and the target colour becomes the affinity, after the setter's cap and rounding.
        AffinityPercentage = ColorPerception.GetPerceptualDifference(liquidAbsorption.currentColor, TargetDrink.targetDinkColor);
    }

    IEnumerator IncreaseTargetPercentage()
    {
        yield return new WaitForSeconds(targetPercentageIncreaseTimeRate);
        if (_gameState == GameStates.Playing)
        {
            TargetPercentage += targetPercentageIncreaseOverTimeAmount;
        }
        // Both coroutines restart themselves by name after each wait, so StopCoroutine with the
        // same name ends the chain. While the game is not Playing they keep ticking without
        // changing any values.
        StartCoroutine("IncreaseTargetPercentage");
    }

    IEnumerator Timer()
    {
        yield return new WaitForSeconds(1);
        if (_gameState == GameStates.Playing)
        {
            CurrentTimerAmount -= 1;
            // At zero the serve is judged automatically and this chain ends. Serve starts a new
            // Timer through StartNewServe, unless the game ends or TargetDrink is null.
            if (CurrentTimerAmount <= 0)
            {
                Serve();
                yield break;
            }
        }
        StartCoroutine("Timer");
    }

    public void StartNewServe()
    {
        // ServesAmount / targetPercentageIncreaseServesRate is integer division, done before
        // Round, and it throws if the rate is 0. With 5 serves, rate 2, amount 1 and start 30, the
        // target is 30 + 1 * 2 = 32.
        float targetPercentageExtender = targetPercentageIncreaseServesAmount * Mathf.Round(ServesAmount / targetPercentageIncreaseServesRate);
        TargetPercentage = startTargetPercentage + targetPercentageExtender;

        // Clamping a 0 to 1 roll turns every roll below 0.3 into 0.3 and every roll above 0.7 into
        // 0.7, so each of those two levels comes up about 30% of the time.
        TargetLevelAmount = Mathf.Clamp(Random.Range(0f, 1f), 0.3f, 0.7f);
        // With no drinks listed, the previous TargetDrink stays, including null; in that case
        // Serve does nothing.
        if(availableDrinks.Length != 0)
        {
            TargetDrink = availableDrinks[Random.Range(0, availableDrinks.Length)];
        }
       
        // liquidVolumeAnimator must have been found by Start or Update before this runs.
        liquidVolumeAnimator.level = 0;

        StopCoroutine("IncreaseTargetPercentage");
        StartCoroutine("IncreaseTargetPercentage");

        CurrentTimerAmount = timerAmount;

        StopCoroutine("Timer");
        StartCoroutine("Timer");

        // Playing is set last, after the coroutines restart; their first tick is still a full wait
        // away.
        GameState = GameStates.Playing;

        onNextServe?.Invoke();
    }

    public void StartGame()
    {
        Lives = 3;
        CoinAmount = 0;
        ServesAmount = 0;
        ResetBottles();
        StartNewServe();

        OnStartGame?.Invoke();
    }

    /// <summary>
    /// Empties the mug without judging the serve, so no life or coin changes.
    /// </summary>
    public void DiscardDrink()
    {
        liquidVolumeAnimator.level = 0;

        onDiscard?.Invoke();
    }

    private void ResetBottles()
    {
        foreach (Bottle bottle in bottles)
        {
            bottle.ResetBottle();
        }
    }

    /// <summary>
    /// Stops both coroutines and clears the target. With TargetDrink null, later Serve calls return
    /// at once.
    /// </summary>
    private void RemoveServe()
    {
        StopCoroutine("IncreaseTargetPercentage");
        StopCoroutine("Timer");

        TargetDrink = null;
        TargetPercentage = 0;
        TargetLevelAmount = 0;

        liquidVolumeAnimator.level = 0;
    }

    public void Serve()
    {
        if (TargetDrink == null)
        {
            return;
        }
        // The failure test below is the negation of this success test, so normally exactly one of
        // the two branches runs.
        if (AffinityPercentage >= TargetPercentage && liquidVolumeAnimator.level > 0.1f)
        {
            ServesAmount += 1;

            if (liquidVolumeAnimator.level > 0.1f)
            {
                // Coins scale with fill relative to the target level, capped at the drink's cost.
                // Cost 10, LevelAmount 0.35 and TargetLevelAmount 0.5 give 7 coins, and
                // overfilling still pays 10.
                float percent = (LevelAmount / TargetLevelAmount);

                float coinsToAdd = Mathf.Min((TargetDrink.cost * percent), TargetDrink.cost);
                CoinAmount += Mathf.RoundToInt(coinsToAdd);
            }

            onSuccessServe?.Invoke();
        }

        if (AffinityPercentage < TargetPercentage || liquidVolumeAnimator.level <= 0.1f)
        {
            Lives -= 1;

            onFailedServe?.Invoke();

            // At zero lives the game ends here, and onServe and StartNewServe are skipped.
            if (Lives <= 0)
            {
                RemoveServe();
                GameState = GameStates.GameOver;

                OnGameOver?.Invoke();

                return;
            }
        }

        onServe?.Invoke();

        StartNewServe();
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
